/*
 * Maps a usable item row to and from SQLite. Position, Guid, type, a bool and an int occupy
 * columns 2 to 7, and the query properties write them back in that order.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;


[Serializable]
public class DBDataUseableItem : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string Guid;
    public UseableItemsTypes Type;

    public bool BoolValue;
    public int IntValue;

    public DBDataUseableItem() : base(LevelController.currentLevel)
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        Guid = reader.GetString(4);
        Type = (UseableItemsTypes)reader.GetInt32(5);
        // BoolValue is read as an integer, so only a stored 1 gives true; 0 or any other number
        // gives false.
        BoolValue = reader.GetInt32(6) == 1;
        IntValue = reader.GetInt32(7);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Guid = '{3}', Type = {4}," +
                   " BoolValue = {5}, IntValue = {6}";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // Level is {0}; then position, Guid, type, BoolValue as 1 or 0, and IntValue fill {1}
            // to {6}.
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, Guid, (int)Type,
                BoolValue ? 1 : 0, IntValue);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid, Type, BoolValue, IntValue";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // This value order must match the column list above, so that each insert puts every
            // field in its own column.
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, '{2}', {3}, {4}, {5}",
                PositionX, PositionY, Guid, (int)Type, BoolValue ? 1 : 0, IntValue);
        }
    }
}

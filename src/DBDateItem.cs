/*
 * Maps a world item row to and from SQLite. Position, Guid, item type and item state fill columns
 * 2 to 6. The query properties build the update and insert fragments from the same fields.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;


[Serializable]
public class DBDateItem : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string Guid;
    public ItemsTypes ItemType;
    public ItemBehaviour.ItemState State;
    public int Count = 0;

    public DBDateItem() : base(LevelController.currentLevel)
    {

    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        Guid = reader.GetString(4);
        ItemType = (ItemsTypes)reader.GetInt32(5);
        // ItemType and State are stored as integers and cast back to their enums here.
        State = (ItemBehaviour.ItemState)reader.GetInt32(6);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Guid = '{3}', " +
                   "ItemType = {4}, State = {5}";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, Guid, (int)ItemType, (int)State);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid, ItemType, State";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // Most values here have no space after the comma. For example, level 1 at 2.5, 3 with
            // Guid g, type 4 and state 0 gives 1,2.5,3,'g',4, 0; SQL ignores the spacing.
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0},{1},'{2}',{3}, {4}", PositionX, PositionY, 
                Guid, (int)ItemType, (int)State);
        }
    }
}

/*
 * Maps a stone row to and from SQLite. Position, a circle flag, a sprite name and an admin flag
 * sit in columns 2 to 6. The query properties write those fields in the same order.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;


[Serializable]
public class DBDataStone : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public bool Circle;
    public string Sprite;
    public bool IsAdmin;
    public bool noDestroy;

    public DBDataStone() : base(LevelController.currentLevel)
    {

    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        // Circle and IsAdmin are written as 1 or 0 and read back as booleans.
        Circle = reader.GetBoolean(4);
        Sprite = reader.GetString(5);
        IsAdmin = reader.GetBoolean(6);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Circle = {3}, " +
                   "Sprite = '{4}', IsAdmin = {5}";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // Sprite fills the quoted placeholder '{4}', so it goes in as a text literal. For
            // example, a circular admin stone gives Circle = 1 and IsAdmin = 1.
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, Circle ? 1 : 0, Sprite, IsAdmin ? 1 : 0);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, Circle, Sprite, IsAdmin";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, '{3}', {4}", 
                PositionX, PositionY, Circle ? 1 : 0, Sprite, IsAdmin ? 1 : 0);
        }
    }
}

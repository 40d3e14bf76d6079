/*
 * Maps a key pickup row to and from SQLite, with position in columns 2 and 3 and its Guid in
 * column 4. It also builds the matching update and insert fragments.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;


[Serializable]
public class DBDataKey : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string Guid;

    public DBDataKey() : base(LevelController.currentLevel)
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        Guid = reader.GetString(4);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            // The Guid is wrapped in single quotes because it is a text column; the floats are
            // left bare.
            return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Guid = '{3}'";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, Guid);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // The base part ends with the level and a comma, so this list continues straight after
            // it. For example, level 2 at 1.5, 3 with Guid abc gives 2,1.5, 3, 'abc'.
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, '{2}'", PositionX, PositionY, Guid);
        }
    }
}

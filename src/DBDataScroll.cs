/*
 * Maps a scroll row to and from SQLite with the same layout as the key row: position in columns 2
 * and 3, Guid in column 4.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;


public class DBDataScroll : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string Guid;

    public DBDataScroll() : base(LevelController.currentLevel)
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        // Reading by index means the SELECT must return OID, Level, PositionX, PositionY and Guid
        // in that order.
        Guid = reader.GetString(4);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Guid = '{3}'";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // The level fills {0} and the three scroll fields fill {1} to {3}. InvariantCulture
            // keeps the decimal point a dot.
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
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, '{2}'", PositionX, PositionY, Guid);
        }
    }
}

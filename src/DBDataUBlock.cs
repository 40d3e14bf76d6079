/*
 * Maps a block tile row to and from SQLite. Integer grid position, diggable flag, block type, and
 * two strings for flags and random sprites fill columns 2 to 7. The query properties emit the same
 * fields for update and insert.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;
using Sqo.Attributes;


[Serializable]
public class DBDataUBlock : DBDataAbstract
{
    public int PositionX;
    public int PositionY;
    public bool IsDigable;
    public BlockType BlockType;
    public string Flags;
    public string RndSprites;

    public bool IsFloorFall;

    /// <summary>
    /// This constructor uses the parameterless base, so level stays 0 until Fill runs or a caller
    /// sets it.
    /// </summary>
    public DBDataUBlock()
    {
    }


    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        // Positions here are whole numbers read with GetInt32, unlike the float positions of the
        // other row types.
        PositionX = reader.GetInt32(2);
        PositionY = reader.GetInt32(3);
        IsDigable = reader.GetBoolean(4);
        BlockType = (BlockType)reader.GetInt32(5);
        Flags = reader.GetString(6);
        RndSprites = reader.GetString(7);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, IsDigable ={3}, " +
                   "BlockType = {4}, Flags = '{5}', RndSprites = '{6}'";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // Flags and RndSprites fill the quoted placeholders {5} and {6}, so they go in as text
            // literals.
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY,
                IsDigable ? 1 : 0, (int)BlockType, Flags, RndSprites);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, IsDigable, " +
                   "BlockType, Flags, RndSprites";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, '{4}', '{5}'",
                 PositionX, PositionY, IsDigable ? 1 : 0, (int)BlockType, Flags, RndSprites);
        }
    }
}

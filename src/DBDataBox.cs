/*
 * Maps a box row to and from SQLite. Position, guid, closed flag, type and in-ground flag occupy
 * columns 2 to 7 after the base columns. The query properties emit them in that same order for
 * updates and inserts.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;
using Sqo.Attributes;


[Serializable]
public class DBDataBox : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string[] Items;
    public string Guid;
    public bool IsClosed;
    public BoxTypes type;
    public bool _inGround;

    /// <summary>
    /// A box counts as a chest only when it has a non-empty Guid; null or empty means a plain box.
    /// </summary>
    public bool IsChest { get { return !string.IsNullOrEmpty(Guid); } }

    public bool inGround { get { return _inGround; } set { _inGround = value; } }


    public DBDataBox() : base(LevelController.currentLevel)
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        Guid = reader.GetString(4);
        // The query parts below write booleans as 1 or 0, and GetBoolean reads them back here.
        IsClosed = reader.GetBoolean(5);
        type = (BoxTypes)reader.GetInt32(6);
        _inGround = reader.GetBoolean(7);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, Guid = '{3}', " +
                   "IsClosed = {4}, Type = {5}, InGround = {6}";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // Format arguments line up with the template: level is {0}, then the six box fields
            // are {1} to {6}. For example, a closed box gives IsClosed = 1.
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, Guid, IsClosed ? 1 : 0, (int)type, _inGround ? 1 : 0);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, Guid, IsClosed, Type, InGround";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, '{2}', {3}, {4}, {5}", 
                PositionX, PositionY, Guid, IsClosed ? 1 : 0, (int)type, _inGround ? 1 : 0);
        }
    }
}

/*
 * Base for the row classes: it holds the level and the row id and reads columns 0 and 1. It also
 * starts the SQL fragments that each subclass extends by appending its own columns.
 */
using Mono.Data.Sqlite;
using Sqo.Attributes;
using System;


[Serializable]
public class DBDataAbstract
{
    public int level;

    [Index] public int OID = -1;

    public DBDataAbstract()
    {
    }

    public DBDataAbstract(int level)
    {
        this.level = level;
    }

    /// <summary>
    /// Subclasses call this first and then read their own fields from column 2 onward.
    /// </summary>
    public virtual void Fill(SqliteDataReader reader)
    {
        OID = reader.GetInt32(0);
        level = reader.GetInt32(1);
    }

    [Ignore]
    public virtual string UpdateParamsStringQueryPart
    {
        get
        {
            return string.Format(ReadyToFillParamsStringQueryPart, level);
        }
    }

    /// <summary>
    /// Placeholder {0} is the level, so subclass templates number their columns from {1}.
    /// </summary>
    public virtual string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return "Level = {0}, ";
        }
    }

    public virtual string ParamsListStringQueryPart
    {
        get
        {
            return "Level, ";
        }
    }

    public virtual string ParamsFillListStringQueryPart
    {
        get
        {
            return level.ToString() + ",";
        }
    }
}

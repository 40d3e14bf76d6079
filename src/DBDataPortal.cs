/*
 * Holds three string arrays of portal part ids for the current level, and adds no column or query
 * handling.
 */
using System;
using Mono.Data.Sqlite;


[Serializable]
public class DBDataPortal : DBDataAbstract
{
    public string[] COLLECTED_PARTS_PARAM_ID;
    public string[] PARTS_IN_BAG_PARAM_ID;
    public string[] CREATED_PARTS_PARAM_ID;

    public DBDataPortal() : base(LevelController.currentLevel)
    {

    }
}

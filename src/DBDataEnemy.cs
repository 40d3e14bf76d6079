/*
 * Maps an enemy row to and from SQLite. Position, state, start position, a float value and type
 * fill columns 2 to 8, and the query properties render them for updating or inserting the row.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;


[Serializable]
public class DBDataEnemy : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public EnemyState state;
    public float StartPositionX;
    public float StartPositionY;
    public float FloatValue;
    public EnemiesTypes Type;
    public float health;

    public DBDataEnemy() : base(LevelController.currentLevel)
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        PositionX = reader.GetFloat(2);
        PositionY = reader.GetFloat(3);
        // State and Type are stored as integers and cast back to their enums.
        state = (EnemyState)reader.GetInt32(4);
        StartPositionX = reader.GetFloat(5);
        StartPositionY = reader.GetFloat(6);
        FloatValue = reader.GetFloat(7);
        Type = (EnemiesTypes)reader.GetInt32(8);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart + "PositionX = {1}, PositionY = {2}, State = {3}, " +
                   "StartPositionX = {4}, StartPositionY = {5}, FloatValue = {6}, Type = {7}";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // Arguments follow the template order, from level as {0} to Type as {7}.
            // InvariantCulture writes PositionX 1.5 as 1.5 rather than 1,5, which would break the
            // comma-separated SQL.
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, PositionX, PositionY, 
                (int)state, StartPositionX, StartPositionY, FloatValue, (int)Type);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " PositionX, PositionY, State, " +
                   "StartPositionX, StartPositionY, FloatValue, Type";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // These values must stay in the same order as the column names in
            // ParamsListStringQueryPart, because the insert pairs them by position.
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, {4}, {5}, {6}",
                PositionX, PositionY, (int)state, StartPositionX, StartPositionY, FloatValue, (int)Type);
        }
    }
}

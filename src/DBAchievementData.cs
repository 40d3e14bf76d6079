/*
 * Maps one achievement's progress record to and from a SQLite row. Fill reads the base columns and
 * then columns 2 to 5. The query-part properties build the SET clause and the matching column and
 * value lists used to update or insert the row.
 */
using System;
using System.Globalization;
using Mono.Data.Sqlite;
using Sqo.Attributes;


[Serializable]
public class DBAchievementData : DBDataAbstract
{
    public string achievementGuid;
    public int currentStageIndex;
    public float progress;
    public AchievementStageStatus status;

    public DBAchievementData() : base(LevelController.currentLevel)
    {
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        achievementGuid = reader.GetString(2);
        currentStageIndex = reader.GetInt32(3);
        progress = reader.GetFloat(4);
        // The enum travels as its integer value, both here and in the two format calls below.
        status = (AchievementStageStatus) reader.GetInt32(5);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart +
                   "AchievementGuid = '{1}', CurrentStageIndex = {2}, Progress = {3}, Status = {4}";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // InvariantCulture writes the float progress with a dot, for example 0.5. A comma
            // there would be read as two separate values in the SQL.
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, achievementGuid, currentStageIndex, progress,
                (int) status);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " AchievementGuid, " +
                   "CurrentStageIndex, Progress, Status";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "'{0}', {1}, {2}, {3}",
                achievementGuid, currentStageIndex, progress, (int) status);
        }
    }
}

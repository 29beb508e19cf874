using System;

/// <summary>
/// Rows of the JSON arrays XGameCenterWaper hands to Lua.
/// </summary>
[Serializable]
public class AchievementObj
{
    public string id;
    public string lastReportedDate;
    public string percentCompleted;
    public string completed;
    public string hidden;
}

[Serializable]
public class ScoreObj
{
    public int Rank;
    public string Value;
    public string Category;
    public string PlayerID;
    public string Date;
}

/*
 * Holds island state in five serializable lists, split into spawn point fields and structure
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IslandData
{
    public List<string> SpawnPointsName;
    public List<Vector3> SpawnPointsLocation;
    public List<float> SpawnPointsTime;

    public List<Constants.BuildingType> StructuresType;
    public List<bool> StructuresBuild;

    /// <summary>
    /// Every list starts empty, not null, so callers can add entries straight away.
    /// </summary>
    public IslandData()
    {
        SpawnPointsName = new List<string>();
        SpawnPointsLocation = new List<Vector3>();
        SpawnPointsTime = new List<float>();
        StructuresType = new List<Constants.BuildingType>();
        StructuresBuild = new List<bool>();
    }
}

/*
 * Holds a mission info list, a list-fetched flag and a new flag; the finalizer clears the list
 * reference.
 */
using UnityEngine;
using System.Collections.Generic;
using MagicTower;

public class MissionInfoGroup
{
    public bool isGetList = false;
    public bool isNew = false;

    public List<MissionInfo> infoList = new List<MissionInfo>();

    ~MissionInfoGroup()
    {
        infoList = null;
    }
}

/*
 * Names one serializable aircraft build by the string ID of each part.
 */
using System;

[Serializable]
public class AircraftBuildData
{
    public string Name;
    public string BodyID;
    public string WingsID;
    public string ShieldID;
    public string PrimWpnID;
    public string SecWpnID;
    public string SpecialActionID;
}

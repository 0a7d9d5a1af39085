/*
 * Holds one portal link: source portal and scene, then destination portal and scene, set by the
 * constructor in that argument order.
 */
using System;

[Serializable]
public class cPortal
{
    public int portalFromIndex;

    public int sceneFromLevel;

    public int portalToIndex;

    public int sceneToIndex;

    public cPortal(int _fromP, int _fromS, int _toP, int _toS)
    {
        portalFromIndex = _fromP;
        sceneFromLevel = _fromS;
        portalToIndex = _toP;
        sceneToIndex = _toS;
    }
}

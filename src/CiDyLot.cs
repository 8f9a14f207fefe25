using System;
using System.Collections.Generic;
using UnityEngine;

// A Lot of a CiDyCell, its Outline in World Space and whether it holds no Building
[Serializable]
public class CiDyLot
{
    public List<Vector3> lotPrint = new List<Vector3>();
    public bool empty;
}

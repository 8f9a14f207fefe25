// Stand-in for the label of the NGUI user-interface package: a behaviour holding the text it shows.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

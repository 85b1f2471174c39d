/*
 * Holds the label and toggle of one test cell shown by ScrollListTest.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollCellTest : MonoBehaviour
{
    public Text cellLabel;
    public Toggle button;
}

using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One online slot: the defended and missed counts, the add button of a locked slot, the slot's
/// board picture and its stats panel.
/// </summary>
public class DefendSlot : MonoBehaviour
{
    public TextMeshProUGUI Defended, Miss;
    public Button AddSlot, SlotIcon;
    public GameObject StatsPanel;
}

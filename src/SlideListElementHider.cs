/*
 * Hides SlideList elements by moving them to an invisible GUI layer once the list settles on a
 * focus, and returns them all to the visible layer when the list starts moving. The hide zone is
 * either the list's visible area or its box collider size, read once in Awake. With
 * hideOutsideAreaOnly set, elements lying wholly outside that zone along the list's alignment axis
 * are hidden and the rest are shown. Otherwise every element except the focused one is hidden.
 */
using UnityEngine;
using ParkingGame;

public class SlideListElementHider : MonoBehaviour
{
    public enum HideArea
    {
        ListVisibleArea, ListCollider
    }

    // ============
    // PROPERTIES:
    // ============

    public HideArea hideArea;
    Vector2 hideAreaSize;
    SlideList list;
    /// <summary>
    /// Layer indices are resolved from the layer names in Awake, and NameToLayer gives -1 for an
    /// unknown name.
    /// </summary>
    int invisibleLayer;
    int visibleLayer;

    // Setting if hide currently active element
    public bool hideOutsideAreaOnly;
    float maxAreaPosition;
    float minAreaPosition;

    // Layers names
    public string guiLayerVisible = "GUI";
    public string guiLayerInvisible = "GUIInvisible";


    // ============
    // FUNCTIONS:
    // ============


    void Awake()
    {
        if (list == null)
            list = GetComponent<SlideList>();
        list.BeginMove += HandleListBeginMove;
        list.FocusChange += HandleListFocusChange;
        invisibleLayer = LayerMask.NameToLayer(guiLayerInvisible);
        visibleLayer = LayerMask.NameToLayer(guiLayerVisible);
        switch (hideArea)
        {
            case HideArea.ListVisibleArea:
                hideAreaSize = list.VisibleArea;
                break;
            case HideArea.ListCollider:
                hideAreaSize = list.BoxCol.size;
                break;
        }
    }

    void HandleListBeginMove()
    {
        Debug.Log(visibleLayer);
        foreach (var item in list.elements)
        {
            item.transform.MoveToLayer(visibleLayer);
        }
    }

    void HandleListFocusChange(ListElement item)
    {
        // Calculate Area Bounds
        minAreaPosition = list.transform.position[(int)list.alignment] - hideAreaSize[(int)list.alignment] / 2;
        maxAreaPosition = list.transform.position[(int)list.alignment] + hideAreaSize[(int)list.alignment] / 2;
        for (int i = 0; i < list.elements.Count; i++)
        {
            if (hideOutsideAreaOnly)
            {
                float elMinPosition = list.elements[i].transform.position[(int)list.alignment] - list.elements[i].Size[(int)list.alignment] / 2;
                float elMaxPosition = list.elements[i].transform.position[(int)list.alignment] + list.elements[i].Size[(int)list.alignment] / 2;
                // Only elements fully outside the zone are hidden; one at 2.5 with a size of 2
                // spans 1.5 to 3.5 and stays visible.
                if (elMaxPosition < minAreaPosition || elMinPosition > maxAreaPosition)
                {
                    HideListElement(list.elements[i]);
                }
                else
                {
                    list.elements[i].transform.MoveToLayer(visibleLayer);
                }
            }
            else if (list.elements[i] != item)
            {
                HideListElement(list.elements[i]);
            }
        }
    }


    void HideListElement(ListElement element)
    {
        element.transform.MoveToLayer(invisibleLayer);
    }
}

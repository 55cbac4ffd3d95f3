/*
 * Lets the player drag units from shop icons onto the map. Initialize caches each item's icon and
 * image, and shows only the items the level profile lists. While no drag is under way, each frame
 * dims the icons the player cannot afford and records which affordable icon is under the cursor.
 * Pressing over that icon spawns its preview, and dragging moves the preview to the raycast hit
 * and marks it valid or invalid. Releasing destroys the preview; if it was not overlapping and the
 * cursor is over a Unit Place Zone collider, the price is charged and the unit is placed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitPlacer : MonoBehaviour
{
    private static UnitPlacer Instance;

    [SerializeField] private RectTransform itemsHolder;
    [SerializeField] private List<UnitItem> items;

    private List<RectTransform> icons = new List<RectTransform>();
    private List<Image> itemImages = new List<Image>();

    /// <summary>
    /// Index of the hovered icon in items, icons and itemImages; it is 0 when nothing is hovered,
    /// so read hoveringOver before using it.
    /// </summary>
    private int currentIcon = 0;
    private bool hoveringOver;
    private bool isDragging;


    /// <summary>
    /// Price captured at drag start and charged when the unit is placed.
    /// </summary>
    private int currentItemCredits;
    private UnitPreviewModel currentPreview;
    private Camera mainCamera;

    void Awake()
    {
        Instance = this;
    }

    private static bool HasInstance { get => Instance != null; }

    /// <summary>
    /// GameManager.Start calls this after choosing its profile; icons and itemImages are filled in
    /// items order, so index i matches across all three lists.
    /// </summary>
    public static void Initialize()
    {
        Instance.items.ForEach(x => Instance.icons.Add(x.icon));
        Instance.items.ForEach(x => Instance.itemImages.Add(x.icon.GetComponent<Image>()));
        Instance.mainCamera = Camera.main;

        Instance.items.ForEach(x => x.icon.gameObject.SetActive(false));
        // Profile units are indices into items; [0, 2] shows the first and third icons.
        GameManager.Profile.units.ForEach(x => Instance.items[x].icon.gameObject.SetActive(true));
    }

    void Update()
    {
        // The hovered icon stays fixed during a drag, so the dragged item cannot change midway.
        if (!isDragging)
            FindCurrentIcon();

        // A press starts a drag only over an affordable icon, a release ends it, and otherwise the
        // preview follows the cursor.
        if (hoveringOver && Input.GetMouseButtonDown(0))
        {
            OnDragStart();
        }
        else if (isDragging && Input.GetMouseButtonUp(0))
        {
            OnDragEnd();
        } 
        else if (isDragging)
        {
            Drag();
        }
    }

    // ================= DRAGGING ======================

    void OnDragStart()
    {
        if (isDragging) return;
        isDragging = true;

        currentPreview = Instantiate(items[currentIcon].previewModel);
        currentItemCredits = items[currentIcon].price;
    }

    void Drag()
    {
        if (!isDragging) return;

        // MOVE PREVIEW ON FLOOR

        var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        // Raycasts up to 100 units against every layer, ignoring triggers; hitting nothing throws.
        if (!Physics.Raycast(ray, out var hit, 100, ~0, QueryTriggerInteraction.Ignore))
            throw new Exception("Raycast has hit nothing :(");

        // The preview is invalid when it reports an overlap or when the surface hit is not on the
        // Unit Place Zone layer.
        currentPreview.transform.position = hit.point;

        // UPDATE VALID STATE

        if(currentPreview.Overlapping || hit.collider.gameObject.layer != LayerMask.NameToLayer("Unit Place Zone"))
        {
            currentPreview.SetInvalid();
        }
        else
        {
            currentPreview.SetValid();
        }
    }

    void OnDragEnd()
    {
        if (!isDragging) return;
        isDragging = false;

        // Overlap is read before the preview is destroyed, and a true value cancels the placement.
        bool isOverlapping = currentPreview.Overlapping;
        Destroy(currentPreview.gameObject);

        if (isOverlapping)
            return;

        // PLACE UNIT

        var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        // A fresh raycast at release picks the spot, using the same layer rule as Drag.
        if (!Physics.Raycast(ray, out var hit, 100, ~0, QueryTriggerInteraction.Ignore))
            throw new Exception("Raycast has hit nothing :(");

        if (hit.collider.gameObject.layer != LayerMask.NameToLayer("Unit Place Zone"))
            return;

        // Credits are charged only after every check has passed.
        GameManager.RemoveCredits(currentItemCredits);
        Instantiate(items[currentIcon].itemModel, hit.point, Quaternion.identity);

    }

    // =================================================

    void FindCurrentIcon()
    {
        Vector2 mousePos = Input.mousePosition;
        Vector2 localPointerPosition;

        // Converts the cursor into itemsHolder's local space so it can be compared with the icon
        // corners below.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            itemsHolder, mousePos, mainCamera, out localPointerPosition);

        // ITERATE OVER ALL ICONS

        for (int i = 0; i < icons.Count; i++)
        {
            RectTransform icon = icons[i];

            // Icons of units the level does not offer are hidden and cannot be grabbed.
            if (!icon.gameObject.activeSelf) continue;

            // An unaffordable icon is drawn at half alpha and skipped; this also clears the hover
            // state, though a later affordable icon under the cursor can set it again.
            if (items[i].price > GameManager.Credits)
            {
                itemImages[i].color = new Color(1, 1, 1, 0.5f);
                hoveringOver = false;
                currentIcon = 0;
                continue;
            } 
            else
            {
                itemImages[i].color = new Color(1, 1, 1, 1);
            }

            // CHECK IF CURSOR OVERLAPS ICON

            Vector3[] corners = new Vector3[4];
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0
            // and 2 give the x range and 0 and 1 give the y range.
            icon.GetWorldCorners(corners);

            for (int j = 0; j < 4; j++)
            {
                corners[j] = itemsHolder.InverseTransformPoint(corners[j]);
            }

            float minX = corners[0].x;
            float maxX = corners[2].x;
            float minY = corners[0].y;
            float maxY = corners[1].y;

            if (localPointerPosition.x >= minX && localPointerPosition.x <= maxX &&
                localPointerPosition.y >= minY && localPointerPosition.y <= maxY)
            {
                currentIcon = i;
                hoveringOver = true;

                Debug.Log("Hovering over " + i);
                return;
            }
        }

        // Reached when no visible, affordable icon contains the cursor.
        hoveringOver = false;
        currentIcon = 0;
    }
}

/// <summary>
/// One shop entry: its icon, the preview dragged over the map, the unit placed and its price.
/// </summary>
[Serializable]
public class UnitItem
{
    public RectTransform icon;
    public UnitPreviewModel previewModel;
    public GameObject itemModel;
    public int price;
}

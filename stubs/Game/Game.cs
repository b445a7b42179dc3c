// Stand-in for the ship game's own classes, which cannot be had here: the members that the alarm mod reaches,
// with the private fields and methods that it finds by name, and the plainest behaviour that the mod implies.
// A method that the mod patches does the game's plain part and is never inlined, so that the patches run.
// No physics runs here: a pointer's ray hits the collider that the host aims it at.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class GameState
{
    public static bool playing, currentlyLoading, inCursorMenu;
    public static bool sleeping, eyesFullyClosed, recovering, sleepingInTavern;
    public static int day;
    public static GameObject inBed;
    public static Dictionary<string, string> modData = new Dictionary<string, string>();
}

public sealed class Sun : MonoBehaviour
{
    public static Sun sun;

    /// <summary>The hour of the day, 0 to 24.</summary>
    public float globalTime;

    private void Awake() => sun = this;
}

public sealed class Sleep : MonoBehaviour
{
    public static Sleep instance;

    private void Awake() => instance = this;

    public void WakeUp()
    {
        GameState.sleeping = false;
        GameState.eyesFullyClosed = false;
    }
}

public static class BoatCamera
{
    public static bool on;
}

public static class Settings
{
    public static bool controlsTextEnabled = true;
}

public static class GameInput
{
    /// <summary>The wheel as the camera reads it to move its distance.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float GetScrollAxis() => Input.GetAxis("Mouse ScrollWheel");
}

public class GoPointerButton : MonoBehaviour
{
    public bool unclickable;

    public virtual void Look(GoPointer pointer) { }

    public virtual void OnAltActivate() { }
}

public class PickupableItem : GoPointerButton
{
    /// <summary>The pointer holding the item, or null.</summary>
    public GoPointer held;
    public bool nailed;
}

public class ShipItem : PickupableItem
{
    public bool sold;
    public string lookText = "";
    private int lookedAtFrame = -1;

    public override void Look(GoPointer pointer)
    {
        lookedAtFrame = Time.frameCount;
        UpdateLookText();
    }

    /// <summary>Whether a pointer looked at the item this frame.</summary>
    public bool IsLookedAt() => lookedAtFrame == Time.frameCount;

    /// <summary>Runs when the item is spawned or loaded from a save.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnLoad() { }

    /// <summary>Rewrites the look text; a plain item has none of its own.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateLookText() { }
}

public class ShipItemClock : ShipItem
{
    /// <summary>A clock has no alternate action of its own.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnAltActivate() { }
}

public sealed class SaveablePrefab : MonoBehaviour
{
    public int instanceId;
    public int prefabIndex;
}

/// <summary>The player's hand and gaze: each frame it casts its ray, shows the look or hold text, and runs the alt action (R).</summary>
public sealed class GoPointer : MonoBehaviour
{
    public enum PointerType { Crosshair, MenuCursor }

    public PointerType type;

    /// <summary>What the ray hits, as the host aims it, and how far away.</summary>
    public Collider aim;
    public float aimDistance;

    private RaycastHit hit;
    private GoPointerButton pointedAtButton;
    private float currentLookDistance;
    private PickupableItem heldItem;
    private LookUI lookUI;

    private void Awake() => lookUI = gameObject.AddComponent<LookUI>();

    public PickupableItem GetHeldItem() => heldItem;

    public void PickUpItem(PickupableItem item)
    {
        DropItem();
        heldItem = item;
        item.held = this;
    }

    public void DropItem()
    {
        if (heldItem != null) heldItem.held = null;
        heldItem = null;
    }

    /// <summary>Points at the button the ray hits, but not at a nailed or unclickable item.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoRaycast()
    {
        hit = new RaycastHit { collider = aim, distance = aimDistance };
        GoPointerButton button = aim == null ? null : aim.GetComponent<GoPointerButton>();
        if (button != null && (button.unclickable || button is PickupableItem item && item.nailed)) button = null;
        pointedAtButton = button;
        currentLookDistance = hit.distance;
        if (button != null) button.Look(this);
    }

    private void Update()
    {
        DoRaycast();
        if (pointedAtButton != null) lookUI.ShowLookText(pointedAtButton);
        else if (heldItem != null) lookUI.ShowHoldText(heldItem);
        else lookUI.Clear();
        if (Input.GetKeyDown(KeyCode.R)) (heldItem ?? pointedAtButton)?.OnAltActivate();
    }
}

/// <summary>The texts under the crosshair: the item's look text, the controls prompt and the hint.</summary>
public sealed class LookUI : MonoBehaviour
{
    private readonly TextMesh lookText = new TextMesh();
    private readonly TextMesh controlsText = new TextMesh();
    private readonly TextMesh hintText = new TextMesh();
    private GoPointer pointer;

    public bool rIconShown;

    public string LookText => lookText.text;
    public string Prompt => controlsText.text;
    public string Hint => hintText.text;

    private void Awake() => pointer = GetComponent<GoPointer>();

    /// <summary>Writes the button's look text and the prompt: a loose item can be picked up with an empty hand.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowLookText(GoPointerButton button)
    {
        ShipItem item = button as ShipItem;
        lookText.text = item != null ? item.lookText : "";
        controlsText.text = item != null && !item.nailed && pointer.GetHeldItem() == null ? "pick up" : "";
        hintText.text = "";
        HideIcons();
    }

    /// <summary>Writes the held item's look text and the prompt to drop it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowHoldText(PickupableItem item)
    {
        lookText.text = item is ShipItem shipItem ? shipItem.lookText : "";
        controlsText.text = "drop";
        hintText.text = "";
        HideIcons();
    }

    public void Clear()
    {
        lookText.text = controlsText.text = hintText.text = "";
        HideIcons();
    }

    private void ShowRicon() => rIconShown = true;

    private void HideIcons() => rIconShown = false;
}

public static class SaveLoadManager
{
    /// <summary>The mod data of the last save written.</summary>
    public static Dictionary<string, string> savedModData;

    /// <summary>Writes a save: the mods put their data in first, then GameState.modData goes into the save.</summary>
    public static void SaveGame()
    {
        SaveModData();
        savedModData = new Dictionary<string, string>(GameState.modData);
    }

    /// <summary>Where the mods put their data before it is written.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SaveModData() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void LoadGame()
    {
        GameState.currentlyLoading = true;
        LoadModData();
        GameState.currentlyLoading = false;
    }

    /// <summary>Reads the save's mod data back into GameState.modData.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void LoadModData()
    {
        GameState.modData = new Dictionary<string, string>(savedModData ?? new Dictionary<string, string>());
    }
}

public static class StartMenu
{
    /// <summary>Starts play at day 1, 05:00, with no mod data.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void StartNewGame()
    {
        GameState.modData = new Dictionary<string, string>();
        GameState.day = 1;
        Sun.sun.globalTime = 5f;
        GameState.playing = true;
    }
}

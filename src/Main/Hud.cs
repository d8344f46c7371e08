/*
 * Draws the in-game side panel for the local player's ship and shrinks the main camera's viewport
 * to make room for it. Each GUI pass stacks three parts in the panel: a minimap rendered by its
 * own camera with an outline of the main view, a weapon list whose toggles set each weapon's
 * primary flag, and a damage view that renders the ship from above, tinted by part health, with
 * subsystem percentages. A repeating timer randomly blanks the minimap into noise while sensors
 * are damaged. Hovering a weapon entry stores a label that OnGUI draws over that weapon in the
 * damage view, and without a ship the main camera gets the whole screen back.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hud : MonoBehaviour
{
    public Player localPlayer;
    public bool panelLeft = false;
    public Camera minimapCamera;
    public Color damageViewFullHealthColor;
    public Color damageViewZeroHealthColor;
    public Camera damageViewCamera;
    private bool minimapOff = false;
    public Texture2D miniMapNoiseTexture;

    private struct WeaponIndicator
    {
        public string str;
        public Rect rect;
        public bool active;
    }
    /// <summary>
    /// Rebuilt in doWeaponInterface on each pass; active stays false unless the mouse is over an
    /// entry, so the label disappears as soon as the mouse leaves.
    /// </summary>
    private WeaponIndicator weaponIndicator;

    private StaticNoise minimapNoise = new StaticNoise();

    public int panelWidth = 200;
    public float minimapDamageCheckTime = 0.5f;
    
    private void Awake()
    {
        // Keeps both HUD cameras across level loads so these references stay valid.
        DontDestroyOnLoad(minimapCamera);
        DontDestroyOnLoad(damageViewCamera);
    }
    
    private void Start()
    {
        // The first check runs after minimapDamageCheckTime seconds and then repeats at that
        // interval, independent of frame rate.
        InvokeRepeating("CheckSensorDamage", minimapDamageCheckTime, minimapDamageCheckTime);
    }
    
    private void CheckSensorDamage()
    {
        // Reset first, so the minimap comes back on any check with no ship or where the sensors
        // pass. Full sensor health never blanks it; the lower Health is against MaxHealth, the
        // more often Random.value exceeds the ratio, blanking the minimap until the next check.
        minimapOff = false;
        if (localPlayer && localPlayer.currentShip)
        {
            Ship s = localPlayer.currentShip.GetComponent<Ship>();
            if (s.sensorSystem.Health < s.sensorSystem.MaxHealth && Random.value > s.sensorSystem.Health / s.sensorSystem.MaxHealth)
            {
                minimapOff = true;
            }
        }
    }
    
    private void Update()
    {
        // Advances the noise effect by the check interval, not by the frame time.
        minimapNoise.Update(minimapDamageCheckTime);
    }

    // draw HUD panel, minimap, damage view, weapon text
    private void OnGUI()
    {
        if (localPlayer && localPlayer.currentShip != null)
        {
            Rect panelRect;
            if (panelLeft)
            {
                // Left panel: GUI rects use a top-left origin and camera pixel rects a bottom-left
                // one, but both span the full height here, so the x ranges line up and the main
                // view starts at panelWidth.
                panelRect = new Rect(0, 0, panelWidth, Screen.height);
                GUILayout.BeginArea(panelRect, GUI.skin.box);
                doMinimap(panelRect);
                doWeaponInterface(panelRect);
                doDamageInterface(panelRect);
                GUILayout.EndArea();
                Camera.main.pixelRect = new Rect(panelWidth, 0, Screen.width - panelWidth, Screen.height);
                
                GUILayout.BeginArea(Camera.main.pixelRect);
                GUILayout.EndArea();
            }
            else
            {
                // Right panel: the main view takes the left part, e.g. 824 pixels of a 1024-wide
                // screen with the default 200-pixel panel, and the panel starts at that width.
                Camera.main.pixelRect = new Rect(0, 0, Screen.width - panelWidth, Screen.height);

                GUILayout.BeginArea(Camera.main.pixelRect);
                GUILayout.EndArea();
                
                panelRect = new Rect(Camera.main.pixelRect.width, 0, panelWidth, Screen.height);
                GUILayout.BeginArea(panelRect, GUI.skin.box);
                GUILayout.BeginVertical();
                doMinimap(panelRect);
                doWeaponInterface(panelRect);
                doDamageInterface(panelRect);
                GUILayout.EndVertical();
                GUILayout.EndArea();
            }

            // draw text for weapon indicator in damage view
            if (weaponIndicator.active)
            {
                // Drawn after the panel areas, in screen coordinates, so the label can sit over
                // the damage view.
                GUI.Box(weaponIndicator.rect, weaponIndicator.str);
            }
        }
        else
        {
            // No ship: restores the full-screen viewport that the panel branches shrink.
            Camera.main.pixelRect = new Rect(0, 0, Screen.width, Screen.height);
        }
    }
    
    private void doMinimap(Rect panelRect)
    {
        // A square as wide as the panel minus a 2-pixel border, in bottom-left camera coordinates
        // at the top of the screen: with Screen.height 768 and a 200-pixel panel it is 196x196
        // starting at y 570. minimapRectLocal is the same square in the panel's GUI coordinates, 2
        // pixels in from the panel's top-left.
        Rect minimapRect = new Rect(panelRect.x + 2, Screen.height - panelRect.width + 2, panelRect.width - 4, panelRect.width - 4);
        Rect minimapRectLocal = new Rect(2, 2, minimapRect.width, minimapRect.height);

        minimapCamera.pixelRect = minimapRect;
        if (!minimapOff)
        {
            // Render draws straight into pixelRect outside the GUI layout; while the minimap is
            // blanked, the camera is skipped and noise is drawn in its place.
            minimapCamera.Render();
        }
        else
        {
            minimapNoise.Draw(minimapRectLocal, miniMapNoiseTexture);
        }

        // view rect calculation
        Vector3 viewCornerLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, Camera.main.pixelHeight, Camera.main.transform.position.y));
        // The main view's top-left and bottom-right corners are projected into the world at a
        // depth equal to the camera's height, which is the y=0 plane for a camera looking straight
        // down, and then into minimap screen space. Subtracting from pixelHeight turns bottom-up
        // screen y into top-down GUI y.
        Vector3 viewCornerRight = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, Camera.main.transform.position.y));
        viewCornerLeft = minimapCamera.WorldToScreenPoint(viewCornerLeft);
        viewCornerLeft.y = -(viewCornerLeft.y - Camera.main.pixelHeight);
        viewCornerRight = minimapCamera.WorldToScreenPoint(viewCornerRight);
        viewCornerRight.y = -(viewCornerRight.y - Camera.main.pixelHeight);
        // Subtracting minimapRect.x makes x relative to the minimap group begun below, and the
        // -3/+6 and -2/+2 offsets pad the outline around the view.
        Rect viewRect = new Rect(viewCornerLeft.x - minimapRect.x - 3, viewCornerLeft.y - 2, viewCornerRight.x - viewCornerLeft.x + 6, viewCornerRight.y - viewCornerLeft.y + 2);
        
        if (!minimapOff)
        {
            GUI.BeginGroup(minimapRectLocal);
            GUI.Box(viewRect, string.Empty);
            GUI.EndGroup();
        }
        
        // Camera rendering and GUI.BeginGroup take no layout space, so this reserves the minimap's
        // height for the entries laid out below it.
        GUILayout.Space(minimapRectLocal.height);
    }
    
    private void doWeaponInterface(Rect panelRect)
    {
        if (localPlayer.currentShip)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Weapon");
            GUILayout.FlexibleSpace();
            GUILayout.Label("Pri/Sec");
            GUILayout.EndHorizontal();

            Weapon[] weapons = localPlayer.currentShip.GetComponentsInChildren<Weapon>();
            int count = 1; // weapons are one-indexed
            weaponIndicator.active = false;
            GUIStyle weaponToggleStyle = new GUIStyle(GUI.skin.toggle);
            // A negative left overflow narrows the toggle's background from the left by the panel
            // width minus 20, so the checkbox is drawn at the right under the Pri/Sec header,
            // while zero padding keeps the label at the entry's left edge.
            weaponToggleStyle.overflow.left = -((int)panelRect.width - 20);
            weaponToggleStyle.padding.left = 0;
            foreach (Weapon w in weapons)
            {
                if (w.loading)
                {
                    // A trailing asterisk marks a weapon whose loading flag is set; the toggle
                    // writes its state straight back into primary.
                    w.primary = GUILayout.Toggle(w.primary, count + ". " + w.name + " *", weaponToggleStyle);
                }
                else
                {
                    w.primary = GUILayout.Toggle(w.primary, count + ". " + w.name, weaponToggleStyle);
                }

                // calculate rect for weapon indicator if mouse is hovering over this widget
                if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                {
                    // Projects the weapon's world position through the damage-view camera, then
                    // flips y against Screen.height to get GUI coordinates for OnGUI.
                    Vector3 screenPos = damageViewCamera.WorldToScreenPoint(w.transform.position);
                    screenPos = new Vector2(screenPos.x, screenPos.y);
                    screenPos.y = -(screenPos.y - Screen.height);
                    string str = count + ".";
                    Vector2 size = GUI.skin.box.CalcSize(new GUIContent(str));
                    // Centres a box sized to the text on that point: text measuring 30x22 at (100,
                    // 400) gives a rect starting at (85, 389).
                    weaponIndicator.rect = new Rect(screenPos.x - size.x/2, screenPos.y - size.y/2, size.x, size.y);
                    weaponIndicator.str = str;
                    weaponIndicator.active = true;
                }
                
                count++;
            }
        }
    }
    
    private void doDamageInterface(Rect panelRect)
    {
        if (localPlayer.currentShip)
        {
            // determine text size for my format strings
            string formatString = "Weapons XXX";
            // The box size of this sample string serves as one row of subsystem text when sizing
            // the view and text areas.
            Vector2 size = GUI.skin.box.CalcSize(new GUIContent(formatString));
            
            // Camera pixel rect with a bottom-left origin: a panel-wide square raised one text row
            // plus margin above the bottom edge.
            Rect viewRect = new Rect(panelRect.x + 2, 2 + size.y + GUI.skin.box.margin.top, panelRect.width - 4, panelRect.width - 4);
            // Text area in the panel's GUI coordinates: it starts two text rows and margins above
            // the damage view and reaches down to the panel bottom, so the two subsystem rows sit
            // above the view and the Hull row, pushed down by FlexibleSpace, sits below it.
            Rect textRect = new Rect(4, panelRect.height - viewRect.height - 3 * GUI.skin.box.margin.top - 2 - 3 * size.y, viewRect.width, viewRect.height + 3 * size.y + 2 * GUI.skin.box.margin.top + 2);
            damageViewCamera.pixelRect = viewRect;

            //position the camera above the ship
            Mesh shipMesh = localPlayer.currentShip.GetComponent<MeshFilter>().mesh;
            // With a bounds extent magnitude of 10 and a 60 degree field of view, the camera sits
            // about 17.3 units above the ship, so the whole bounding sphere fits in view.
            damageViewCamera.transform.position = localPlayer.currentShip.transform.position + new Vector3(0, shipMesh.bounds.extents.magnitude / Mathf.Tan(Mathf.Deg2Rad * damageViewCamera.fieldOfView/2), 0); // distance = radius / tan(FOV / 2)
            damageViewCamera.transform.LookAt(localPlayer.currentShip.transform.position, Vector3.forward); //alter so the ship should be facing up the display
            
            // Objects on layer 9 move to layer 0 only around this Render and move back after it;
            // the health tint is applied and undone around the same call, so neither change
            // outlasts this render.
            MoveToLayerFromLayer(localPlayer.currentShip.transform, 9, 0);
            SetAndSaveColors(localPlayer.currentShip.transform);
            damageViewCamera.Render();
            RestoreColors(localPlayer.currentShip.transform);
            MoveToLayerFromLayer(localPlayer.currentShip.transform, 0, 9);
            
            GUILayout.BeginArea(textRect);
            // Half the text width less a margin, so two boxes fit on each row.
            float halfWidth = textRect.width / 2 - GUI.skin.box.margin.left;
            Ship ship = localPlayer.currentShip.GetComponent<Ship>();
            GUILayout.BeginHorizontal();
            // Shows percent of max, rounded: Health 45 of MaxHealth 60 shows 75.
            GUILayout.Box("Weapons " + Mathf.Round(100 * ship.weaponSystem.Health / ship.weaponSystem.MaxHealth), GUILayout.Width(halfWidth));
            GUILayout.Box("Sensors " + Mathf.Round(100 * ship.sensorSystem.Health / ship.sensorSystem.MaxHealth), GUILayout.Width(halfWidth));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Box("Gyros " + Mathf.Round(100 * ship.gyroSystem.Health / ship.gyroSystem.MaxHealth), GUILayout.Width(halfWidth));
            GUILayout.Box("Engines " + Mathf.Round(100 * ship.engineSystem.Health / ship.engineSystem.MaxHealth), GUILayout.Width(halfWidth));
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            DamageTaker mainHealth = localPlayer.currentShip.GetComponent<DamageTaker>();
            // Hull shows the rounded raw Health, not a percentage.
            GUILayout.Box("Hull " + Mathf.Round(mainHealth.Health).ToString(), GUILayout.Width(textRect.width - GUI.skin.box.margin.left));
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
        }
    }
    
    /// <summary>
    /// Recursively moves every object in the hierarchy whose layer equals from; objects on other
    /// layers keep their layer.
    /// </summary>
    private static void MoveToLayerFromLayer(Transform root, int layer, int from)
	{
	    if (root.gameObject.layer == from)
	    {
	        root.gameObject.layer = layer;
	    }
	    foreach (Transform child in root)
	    {
	        MoveToLayerFromLayer(child, layer, from); 
	    } 
	}
    
    /// <summary>
    /// Holds one colour per material between SetAndSaveColors and RestoreColors. Both walk the
    /// hierarchy in the same order, so each Dequeue returns its own material's colour only if the
    /// pair runs on the same, unchanged hierarchy.
    /// </summary>
    private Queue<Color> savedColors = new Queue<Color>();
    private void SetAndSaveColors(Transform root)
    {
        if (root.renderer && root.renderer.materials != null)
        {
            foreach (Material m in root.renderer.materials)
            {
                savedColors.Enqueue(m.color);
                // A part with its own DamageTaker is tinted by its own health, any other part by
                // the ship's. A health ratio of 0.25 gives the colour a quarter of the way from
                // the zero-health to the full-health colour, and zero MaxHealth counts as no
                // health.
                DamageTaker mainHealth = root.GetComponent<DamageTaker>();
                if (mainHealth == null)
                {
                    mainHealth = localPlayer.currentShip.GetComponent<DamageTaker>();
                }
                m.color = Color.Lerp(damageViewZeroHealthColor, damageViewFullHealthColor, mainHealth.MaxHealth != 0 ? mainHealth.Health / mainHealth.MaxHealth : 0);
            }
        }
        foreach (Transform child in root)
        {
            SetAndSaveColors(child);
        }
    }

    private void RestoreColors(Transform root)
    {
        if (root.renderer && root.renderer.materials != null)
        {
            foreach (Material m in root.renderer.materials)
            {
                m.color = savedColors.Dequeue();
            }
        }
        foreach (Transform child in root)
        {
            RestoreColors(child);
        }
    }
}

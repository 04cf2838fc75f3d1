/*
 * Shows localized subtitle lines on a TextMesh attached to the camera rig, queuing subtitle
 * collections and stepping through their lines on a timer with fades. Callers queue collections by
 * name through PostToScreen, and the first one queued calls GetNext. GetNext walks activeLineID
 * and currentDatasetID through collection and activeDatasetIDList, which are kept in parallel, and
 * ResetValues empties both once the last line ends. A subclass's GUI callback calls OnGUIShowText
 * or _OnGUIShowText; after each reset, InitiateGUI builds wrappedText by resolving brace keywords
 * to bound keys or controls, swapping controller names for rich-text icons and wrapping lines.
 * Update must run before the show methods, because it creates the TextMesh they use; it also
 * replays posts deferred during a language change and switches icon materials when the controller
 * type changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Not a MonoBehaviour, so Start, Update and the WaitForLoadSettings coroutine run only when an
/// owning component calls or starts them.
/// </summary>
public class BaseGUITextManager
{
    /// <summary>
    /// AlignmentSwitch turns each value into screen and text anchor fractions.
    /// </summary>
    public enum GUIAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    /// <summary>
    /// Stores the arguments of a PostToScreen call made while the cached language differed, so that
    /// DelayedPostToScreen can replay the call later. bypassEffects and hideText are not stored, so
    /// a replayed post runs with both set to false.
    /// </summary>
    private class DelayedPostToScreenVariables
    {
        public string collectionName;

        public Transform playFromPosition;

        public bool overrideAll;

        public float delay;

        public DelayedPostToScreenVariables(string collectionName, Transform playFromPosition, bool overrideAll = false, float delay = 0f)
        {
            this.collectionName = collectionName;
            this.playFromPosition = playFromPosition;
            this.overrideAll = overrideAll;
            this.delay = delay;
        }
    }

    /// <summary>
    /// Per-entry settings for a queued collection; entry i belongs to collection[i]. A true
    /// overrideThis stops SetDuration from setting a new end time, and a true hideText makes
    /// InitiateGUI show an empty string.
    /// </summary>
    protected class DatasetID
    {
        /// <summary>
        /// The constructor overwrites this with the collection's collectionID, and
        /// CheckForLanguageChange refreshes it after a reload.
        /// </summary>
        public int id = -1;

        public float delay;

        public bool bypassEffects;

        public bool overrideThis;

        public bool hideText;

        public DatasetID(int id, float delay = 0f, bool bypassEffects = false, bool overrideThis = false, bool hideText = false)
        {
            this.id = id;
            this.delay = delay;
            this.bypassEffects = bypassEffects;
            this.overrideThis = overrideThis;
            this.hideText = hideText;
        }
    }

    /// <summary>
    /// Seconds a line stays on screen when its own wait is -1 or lower.
    /// </summary>
    public float defaultWaitTime = 4f;

    /// <summary>
    /// Name of the GUISkin style used to measure text and to draw it in _OnGUIShowText.
    /// </summary>
    public string styleType = "label";

    public GUISkin skin;

    /// <summary>
    /// When set, InitiateGUI installs this as the label background of the current GUI skin.
    /// </summary>
    public Texture texture;

    /// <summary>
    /// Holds the label background that was in place before texture replaced it, so that OnDestroy
    /// can restore it into skin.
    /// </summary>
    protected Texture2D originalTexture;

    public TextOutline outline;

    /// <summary>
    /// Queue of collections to play; the entry at currentDatasetID is the one showing.
    /// </summary>
    protected List<SubtitleDataCollection> collection = new List<SubtitleDataCollection>();

    /// <summary>
    /// Index of the shown line in the current collection; -1 means GetNext has not yet started the
    /// queue.
    /// </summary>
    protected int activeLineID = -1;

    protected List<DatasetID> activeDatasetIDList = new List<DatasetID>();

    /// <summary>
    /// collectionID of the last collection that finished, read by IsFinished. It starts at
    /// int.MinValue, so no real ID matches before any collection ends.
    /// </summary>
    protected int previousCollectionID = int.MinValue;

    /// <summary>
    /// activeLanguage and activeAudioLanguage cache the languages the queue was loaded in. While
    /// either differs from LocalizationManager, posts are deferred.
    /// </summary>
    protected string activeLanguage = "English";

    protected string activeAudioLanguage = "English";

    protected string activeLevel = "Level01";

    /// <summary>
    /// Posts that arrived while the cached languages were stale; DelayedPostToScreen replays them
    /// and then empties the list.
    /// </summary>
    private List<DelayedPostToScreenVariables> delayList = new List<DelayedPostToScreenVariables>();

    /// <summary>
    /// True until InitiateGUI has built the text; only ResetValues sets it back to true.
    /// </summary>
    protected bool guiStartup = true;

    /// <summary>
    /// fadeIn and fadeOut stay true while their fade is still running, because each holds the
    /// latest FadeGUI result.
    /// </summary>
    protected bool fadeIn = true;

    protected bool fadeOut = true;

    protected int currentDatasetID;

    /// <summary>
    /// Time.time at which the current line ends; fading out starts fadeOutTime seconds before this.
    /// </summary>
    protected float duration;

    /// <summary>
    /// Time.time at which the current collection's start delay ends, set in GetNext.
    /// </summary>
    protected float delay;

    /// <summary>
    /// Fade progress from 0 to 1, shared by fading in and fading out.
    /// </summary>
    protected float fadeTime;

    /// <summary>
    /// fadeInSpeed and fadeOutSpeed are progress per second, set by SetFadeValues as 1 divided by
    /// the fade time.
    /// </summary>
    protected float fadeInSpeed;

    protected float fadeOutSpeed;

    protected float fontSize;

    /// <summary>
    /// Final text of the line after keyword, icon, wrapping and language processing.
    /// </summary>
    protected string wrappedText;

    protected float textHeight;

    /// <summary>
    /// Size of wrappedText in the styleType style, padded by 12 horizontally and 4 vertically.
    /// </summary>
    protected Vector2 textDimensions = new Vector2();

    /// <summary>
    /// Multiplied by Screen.width to get the label font size; for example 1920 × 0.02 gives 38.
    /// </summary>
    protected float fontSizeModifier = 0.02f;

    /// <summary>
    /// Object under the camera rig that carries the TextMesh, its renderer and the outline.
    /// </summary>
    protected GameObject guiRenderPlane;

    private TextMesh guiTextMesh;

    private bool isInitialized;

    /// <summary>
    /// Maps controller-button names in subtitle text to TextMesh quad tags. material=1 makes the
    /// icon draw with the renderer's second material slot, which Update fills with icon material.
    /// The keys are matched as plain substrings, so the "mouse" entry rewrites every occurrence of
    /// that word.
    /// </summary>
    private static Dictionary<string, string> richTextsPS4 = new Dictionary<string, string>
    {
        {
            "[cross button]",
            "<quad material=1 size=110 x=0 y=0 width=1 height=1 />"
        },
        {
            "[square button]",
            "<quad material=1 size=110 x=1 y=0 width=1 height=1 />"
        },
        {
            "[triangle button]",
            "<quad material=1 size=110 x=2 y=0 width=1 height=1 />"
        },
        {
            "[circle button]",
            "<quad material=1 size=110 x=3 y=0 width=1 height=1 />"
        },
        {
            "[Cross]",
            "<quad material=1 size=110 x=0 y=0 width=1 height=1 />"
        },
        {
            "[Square]",
            "<quad material=1 size=110 x=1 y=0 width=1 height=1 />"
        },
        {
            "[Triangle]",
            "<quad material=1 size=110 x=2 y=0 width=1 height=1 />"
        },
        {
            "[Circle]",
            "<quad material=1 size=110 x=3 y=0 width=1 height=1 />"
        },
        {
            "[L1 button]",
            "<quad material=1 size=150 x=0 y=-1 width=1 height=1 />"
        },
        {
            "[L2 button]",
            "<quad material=1 size=150 x=1 y=-1 width=1 height=1 />"
        },
        {
            "[R1 button]",
            "<quad material=1 size=150 x=2 y=-1 width=1 height=1 />"
        },
        {
            "[R2 button]",
            "<quad material=1 size=150 x=3 y=-1 width=1 height=1 />"
        },
        {
            "[Left Analog]",
            "<quad material=1 size=150 x=4 y=-1 width=1 height=1 />"
        },
        {
            "[Right Analog]",
            "<quad material=1 size=150 x=5 y=-1 width=1 height=1 />"
        },
        {
            "[Right Bumper]",
            "<quad material=1 size=150 x=2 y=-1 width=1 height=1 />"
        },
        {
            "[Left Bumper]",
            "<quad material=1 size=150 x=0 y=-1 width=1 height=1 />"
        },
        {
            "[Right Trigger]",
            "<quad material=1  size=150  x=3 y=-1 width=1 height=1 />"
        },
        {
            "[Left Trigger]",
            "<quad material=1 size=150 x=1 y=-1 width=1 height=1 />"
        },
        {
            "[Right Stick Button]",
            "<quad material=1 size=150 x=3 y=-2 width=1 height=1 />"
        },
        {
            "[Left Stick Button]",
            "<quad material=1 size=150 x=2 y=-2 width=1 height=1 />"
        },
        {
            "[start button]",
            "<quad material=1 size=150 x=0 y=-2 width=1 height=1 />"
        },
        {
            "[Start]",
            "<quad material=1 size=150 x=0 y=-2 width=1 height=1 />"
        },
        {
            "[DPad Up]",
            "<quad material=1 size=150 x=6 y=0 width=1 height=1 />"
        },
        {
            "[DPad Down]",
            "<quad material=1 size=150 x=4 y=0 width=1 height=1 />"
        },
        {
            "[DPad Left]",
            "<quad material=1 size=150 x=5 y=0 width=1 height=1 />"
        },
        {
            "[DPad Right]",
            "<quad material=1 size=150 x=7 y=0 width=1 height=1 />"
        },
        {
            "ESC",
            "<quad material=1 size=150 x=0 y=-2 width=1 height=1 />"
        },
        {
            "CONSOLEMENUBUTTON",
            "<quad material=1 size=150 x=0 y=-2 width=1 height=1 />"
        },
        {
            "mouse",
            "right stick"
        }
    };

    /// <summary>
    /// Same mapping as richTextsPS4, used when the connected controller type is XBOX.
    /// </summary>
    private static Dictionary<string, string> richTextsXbox = new Dictionary<string, string>
    {
        {
            "[A]",
            "<quad material=1 size=110 x=0 y=0 width=1 height=1 />"
        },
        {
            "[X]",
            "<quad material=1 size=110 x=1 y=0 width=1 height=1 />"
        },
        {
            "[Y]",
            "<quad material=1 size=110 x=2 y=0 width=1 height=1 />"
        },
        {
            "[B]",
            "<quad material=1 size=110 x=3 y=0 width=1 height=1 />"
        },
        {
            "[L1]",
            "<quad material=1 size=150 x=0 y=1 width=1 height=1 />"
        },
        {
            "[L2]",
            "<quad material=1 size=150 x=1 y=1 width=1 height=1 />"
        },
        {
            "[R1]",
            "<quad material=1 size=150 x=2 y=1 width=1 height=1 />"
        },
        {
            "[R2]",
            "<quad material=1 size=150 x=3 y=1 width=1 height=1 />"
        },
        {
            "[Left Analog]",
            "<quad material=1 size=150 x=4 y=-1 width=1 height=1 />"
        },
        {
            "[Right Analog]",
            "<quad material=1 size=150 x=5 y=-1 width=1 height=1 />"
        },
        {
            "[Right Bumper]",
            "<quad material=1 size=150 x=2 y=-1 width=1 height=1 />"
        },
        {
            "[Left Bumper]",
            "<quad material=1 size=150 x=0 y=-1 width=1 height=1 />"
        },
        {
            "[Right Trigger]",
            "<quad material=1  size=150  x=3 y=-1 width=1 height=1 />"
        },
        {
            "[Left Trigger]",
            "<quad material=1 size=150 x=1 y=-1 width=1 height=1 />"
        },
        {
            "[Right Stick Button]",
            "<quad material=1 size=150 x=5 y=-1 width=1 height=1 />"
        },
        {
            "[Left Stick Button]",
            "<quad material=1 size=150 x=4 y=-1 width=1 height=1 />"
        },
        {
            "[Start]",
            "<quad material=1 size=150 x=0 y=-2 width=1 height=1 />"
        },
        {
            "[DPad Up]",
            "<quad material=1 size=150 x=6 y=0 width=1 height=1 />"
        },
        {
            "[DPad Down]",
            "<quad material=1 size=150 x=4 y=0 width=1 height=1 />"
        },
        {
            "[DPad Left]",
            "<quad material=1 size=150 x=5 y=0 width=1 height=1 />"
        },
        {
            "[DPad Right]",
            "<quad material=1 size=150 x=7 y=0 width=1 height=1 />"
        },
        {
            "ESC",
            "<quad material=1 size=150 x=0 y=-2 width=1 height=1 />"
        },
        {
            "CONSOLEMENUBUTTON",
            "<quad material=1 size=150 x=0 y=-2 width=1 height=1 />"
        },
        {
            "mouse",
            "right stick"
        },
        {
            "Menu",
            "<quad material=1 size=150 x=0 y=-2 width=1 height=1 />"
        }
    };

    /// <summary>
    /// Placeholders rewritten before CheckForKeywords when no joystick is in use. Because icons are
    /// replaced only in joystick mode, "ESC" stays as literal text here.
    /// </summary>
    private static Dictionary<string, string> replaceKeywordsPC = new Dictionary<string, string>
    {
        { "{Menu}", "ESC" },
        { "{MouseOrRightStick}", "[Mouse]" }
    };

    /// <summary>
    /// Joystick-mode placeholders. "{RightMouse}" becomes "{Sprint}", which CheckForKeywords then
    /// resolves as an action. "CONSOLEMENUBUTTON" and "[Right Analog]" are later turned into icons
    /// by ReplaceTextWithIcons.
    /// </summary>
    private static Dictionary<string, string> replaceKeywordsConsole = new Dictionary<string, string>
    {
        { "{RightMouse}", "{Sprint}" },
        {
            "{Menu}",
            "CONSOLEMENUBUTTON"
        },
        {
            "{MouseOrRightStick}",
            "[Right Analog]"
        }
    };

    /// <summary>
    /// Readable names for mouse key codes, returned by GetKeyword instead of the enum name.
    /// </summary>
    private Dictionary<KeyCode, string> specialKeys = new Dictionary<KeyCode, string> {
        { KeyCode.Mouse0, "Left Mouse Button" },
        { KeyCode.Mouse1, "Right Mouse Button" },
        { KeyCode.Mouse2, "Middle Mouse Button" }
    };

    /// <summary>
    /// Every KeybindingsMapper.Action value; GetKeyword builds this on its first call.
    /// </summary>
    private KeybindingsMapper.Action[] keyCodeValues;

    /// <summary>
    /// Starts at the enum's default value, so the first Update switches icon materials unless the
    /// connected type is that default.
    /// </summary>
    private Settings.ControllerType lastControllerType;

    /// <summary>
    /// Caches the current languages so that PostToScreen does not defer posts right after start.
    /// </summary>
    public void Start()
    {
        activeLanguage = LocalizationManager.ActiveLanguage.language;
        activeAudioLanguage = LocalizationManager.ActiveAudioLanguage.language;
        activeLevel = LocalizationManager.ActiveLevel.level;
    }

    /// <summary>
    /// Reads the languages and level again after two frames have ended, picking up whatever values
    /// LocalizationManager holds by then.
    /// </summary>
    public IEnumerator WaitForLoadSettings()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        activeLanguage = LocalizationManager.ActiveLanguage.language;
        activeAudioLanguage = LocalizationManager.ActiveAudioLanguage.language;
        activeLevel = LocalizationManager.ActiveLevel.level;
    }

    /// <summary>
    /// Initialize runs first because later steps use the TextMesh. The order also means a language
    /// change is handled over two frames: in the frame it happens, DelayedPostToScreen still sees
    /// stale caches and returns, then CheckForLanguageChange reloads the queue and refreshes the
    /// caches; the deferred posts are replayed in the next frame.
    /// </summary>
    public virtual void Update()
    {
        Initialize();
        DelayedPostToScreen();
        CheckForLanguageChange();

        // Slot 0 gets the same material for both controller types, and slot 1 gets the icon sheet
        // that the quad tags draw from. Other controller types leave the materials as they are,
        // but the new type is still recorded.
        if (lastControllerType != Settings.ConnectedController)
        {
            if (Settings.ConnectedController == Settings.ControllerType.PS4)
            {
                guiRenderPlane.GetComponent<Renderer>().materials = new Material[2]
                {
                    AssetManager.getInstance.PS4Icons[0],
                    AssetManager.getInstance.PS4Icons[1]
                };
            }
            else  if (Settings.ConnectedController == Settings.ControllerType.XBOX)
            {
                guiRenderPlane.GetComponent<Renderer>().materials = new Material[2]
                {
                    AssetManager.getInstance.PS4Icons[0],
                    AssetManager.getInstance.PS4Icons[2]
                };
            }
            lastControllerType = Settings.ConnectedController;
        }
    }

    /// <summary>
    /// Runs once, creating a centered rich-text TextMesh one unit in front of the camera rig.
    /// </summary>
    protected void Initialize()
    {
        if (isInitialized)
        {
            return;
        }

        guiRenderPlane = new GameObject("GUI TextMesh");
        guiRenderPlane.layer = 27;
        guiRenderPlane.transform.parent = CameraRigReferences.Instance.transform;
        guiRenderPlane.transform.localScale = new Vector3(1f, 1f, 1f);
        guiRenderPlane.transform.localPosition = Vector3.zero + Vector3.forward;
        guiRenderPlane.transform.localRotation = Quaternion.identity;

        guiTextMesh = guiRenderPlane.gameObject.AddComponent<TextMesh>();
        guiTextMesh.font = LocalizationManager.ActiveLanguageFont;
        guiTextMesh.anchor = TextAnchor.MiddleCenter;
        guiTextMesh.alignment = TextAlignment.Center;
        guiTextMesh.characterSize = 0.01f;
        guiTextMesh.richText = true;

        // The outline is added after a delay of two frame times. Until then outline is null, so
        // the outline checks elsewhere skip it.
        DelayedExecution.AddDelayedCallback(Time.deltaTime * 2, delegate
        {
            outline = guiRenderPlane.AddComponent<TextOutline>();

            if (outline)
            {
                outline.SetFont(guiTextMesh.font);
            }
        });

        // Only slot 0 is filled here; slot 1 stays empty until Update sees a controller type it
        // handles.
        Material[] materials = new Material[2];
        materials[0] = AssetManager.getInstance.PS4Icons[0];
        guiRenderPlane.GetComponent<Renderer>().materials = materials;

        isInitialized = true;
    }

    /// <summary>
    /// Copies wrappedText into the mesh only during Repaint events, leaving layout and input events
    /// alone.
    /// </summary>
    protected void _OnGUI(GUIAlignment guiAlignment, float fadeInTime, float fadeOutTime, int maxCharactersPerLine)
    {
        if (Event.current.type == EventType.Repaint)
        {
            Vector4 anchor = AlignmentSwitch(guiAlignment);
            float x = Screen.width * anchor.x - textDimensions.x * anchor.z;
            float y = Screen.height * anchor.y - textDimensions.y * anchor.w;
            
            guiTextMesh.text = wrappedText;
        }
    }

    /// <summary>
    /// Called on each GUI event. The first call after a reset builds the text; later calls run the
    /// fade-in and, near the end, the fade-out, and reposition the mesh whenever its text changes.
    /// Passing fadeOutNow true skips setup and fade-in and starts fading out immediately.
    /// </summary>
    protected void OnGUIShowText(GUIAlignment guiAlignment, float fadeInTime, float fadeOutTime, int maxCharactersPerLine, bool fadeOutNow = false)
    {
        if (skin != null)
        {
            GUI.skin = skin;
        }

        if (!fadeOutNow)
        {
            if (guiStartup)
            {
                InitiateGUI(fadeInTime, fadeOutTime, maxCharactersPerLine);
            }

            if (fadeIn)
            {
                fadeIn = FadeGUI(0f, 1f, fadeInSpeed);
            }
        }

        // Fading out starts once Time.time passes duration − fadeOutTime; for example, with
        // duration 14 and fadeOutTime 1 it starts after 13 seconds. Death of the player or
        // fadeOutNow starts it at once.
        if (fadeOutNow || SpawnManager.IsDead || duration - fadeOutTime < Time.time)
        {
            if (fadeOut)
            {
                fadeOut = FadeGUI(1f, 0f, fadeOutSpeed);

                if (!fadeOut)
                {
                    guiTextMesh.color = Color.clear;
                    SetMaterialColors(Color.clear);
                    GUI.color = Color.clear;
                }
            }
            else
            {
                // After the fade-out has finished, this keeps the text, the icon materials and
                // GUI.color cleared on every later call.
                guiTextMesh.color = Color.clear;
                GUI.color = Color.clear;
                SetMaterialColors(Color.clear);
            }
        }

        // While the player is dead or fadeOutNow is set, the mesh is not repositioned or restyled.
        if (fadeOutNow || SpawnManager.IsDead)
        {
            return;
        }

        Vector4 anchor = AlignmentSwitch(guiAlignment);
        float distance = 1f;

        // The mesh is moved and restyled only when its text differs from wrappedText, so frames
        // with unchanged text leave it alone.
        if (guiTextMesh.text != wrappedText)
        {
            // Maps the anchor to the local position (−1 + 2x, 0.5 − y, 1). BottomCenter (0.5, 1.2)
            // gives (0, −0.7, 1), and TopLeft (0.05, −0.1) gives (−0.9, 0.6, 1).
            guiRenderPlane.transform.localPosition = new Vector3(-1 + anchor.x * 2, 0.5f - anchor.y, distance);
            var font = ScreenTextManager.GetInstance.Subtitle.skin.font;
            guiTextMesh.font = font;
            if (outline) outline.SetFont(guiTextMesh.font);
            // Falls back to the current GUI skin's font material when the subtitle skin has no
            // font.
            guiTextMesh.GetComponent<Renderer>().material = font != null ? font.material : GUI.skin.font.material;

            // Uses fixed TextMesh font sizes for each language, with 85 for all languages other
            // than Arabic and Japanese.
            if (LocalizationManager.IsArabic)
            {
                guiTextMesh.fontSize = 110;
            }
            else if (LocalizationManager.IsJapanese)
            {
                guiTextMesh.fontSize = 70;
            }
            else
            {
                guiTextMesh.fontSize = 85;
            }

            guiTextMesh.text = wrappedText;
        }

        // Restores white so that later GUI drawing in the same event is not tinted or cleared by
        // the fade color.
        GUI.color = Color.white;
    }

    /// <summary>
    /// Tints every material on the plane's renderer, including the icon material, so icons fade
    /// along with the text.
    /// </summary>
    private void SetMaterialColors(Color color)
    {
        foreach (var material in guiRenderPlane.GetComponent<Renderer>().materials)
        {
            material.color = color;
        }
    }

    /// <summary>
    /// Draws the label twice: first shifted by direction in shadowColor, then at rect in txtColor.
    /// This leaves style.normal.textColor set to txtColor in the caller's style, while rect is a
    /// struct and the caller's copy is unchanged.
    /// </summary>
    public static void DrawShadow(Rect rect, string content, GUIStyle style, Color txtColor, Color shadowColor, Vector2 direction)
    {
        style.normal.textColor = shadowColor;
        rect.x += direction.x;
        rect.y += direction.y;
        GUI.Label(rect, content, style);
        style.normal.textColor = txtColor;
        rect.x -= direction.x;
        rect.y -= direction.y;
        GUI.Label(rect, content, style);
    }

    /// <summary>
    /// The order of steps matters. FixKeywords runs first, because its joystick mapping produces
    /// "{Sprint}" for CheckForKeywords to resolve. CheckForKeywords emits "[name]" strings that the
    /// icon tables can match. LineWrap returns text unchanged once it holds brackets or tags, so
    /// any resolved key or icon turns off wrapping.
    /// </summary>
    private void InitiateGUI(float fadeInTime, float fadeOutTime, int maxCharactersPerLine)
    {
        // Remembers the skin's own background the first time texture replaces it, and drops that
        // memory if the stored background is texture itself.
        if (texture != null && texture != GUI.skin.label.normal.background)
        {
            if (originalTexture == null)
            {
                originalTexture = GUI.skin.label.normal.background;
            }
            else if (originalTexture == texture)
            {
                originalTexture = null;
            }

            GUI.skin.label.normal.background = (Texture2D)texture;
        }

        CheckForLanguageChange();
        GUI.skin.label.fontSize = (int)(Screen.width * fontSizeModifier);
        fontSize = GUI.skin.GetStyle(styleType).fontSize;
        // activeDatasetIDList[currentDatasetID] and activeLineID must already point at a valid
        // entry, which GetNext sets up before the first show.
        DatasetID datasetID = activeDatasetIDList[currentDatasetID];

        if (datasetID.hideText)
        {
            wrappedText = string.Empty;
        }
        else
        {
            string text = collection[currentDatasetID].GetSubtitleData(activeLineID).text;
            text = FixKeywords(text);
            text = CheckForKeywords(text);

            if (Settings.UseJoystick)
            {
                text = ReplaceTextWithIcons(text);
            }

            wrappedText = LineWrap(maxCharactersPerLine, text);
            
            // Arabic text is fixed one line at a time, so the newlines added by wrapping are kept.
            if (LocalizationManager.IsArabic)
            {
                string[] lines = wrappedText.Split('\n');
                List<string> fixedLines = new List<string>();

                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    LocalizationManager.FixArabic(ref line, false);
                    fixedLines.Add(line);
                }

                wrappedText = string.Join("\n", fixedLines.ToArray());
            }

            // Appends an empty material tag after the processed text.
            wrappedText = MaterialTags(wrappedText);
        }

        textDimensions = GUI.skin.GetStyle(styleType).CalcSize(new GUIContent(wrappedText));
        textDimensions.x += 12f;
        textDimensions.y += 4f;
        // A fade time of 0 or less turns that fade off, so the text appears or vanishes
        // immediately.
        SetFadeValues(fadeInTime, out fadeInSpeed, out fadeIn);
        SetFadeValues(fadeOutTime, out fadeOutSpeed, out fadeOut);
        guiStartup = false;
    }

    /// <summary>
    /// With no joystick, the PC placeholders are replaced; in Arabic, "[Mouse]" is then replaced
    /// with the localized name for Mouse in brackets. In joystick mode, the console placeholders
    /// are used.
    /// </summary>
    private string FixKeywords(string text)
    {
        if (!Settings.UseJoystick)
        {
            foreach (KeyValuePair<string, string> keyword in replaceKeywordsPC)
            {
                text = text.Replace(keyword.Key, keyword.Value);

                if (LocalizationManager.IsArabic && keyword.Value == "[Mouse]")
                {
                    text = text.Replace("[Mouse]", string.Format("[{0}]", LocalizedArabicKeyCodes.Get("Mouse")));
                }
            }
        }
        else
        {
            foreach (var keyword in replaceKeywordsConsole)
            {
                text = text.Replace(keyword.Key, keyword.Value);
            }
        }

        return text;
    }

    /// <summary>
    /// Uses the richTextsPS4 table for every controller type except XBOX. Replacements are plain
    /// substring replacements applied entry by entry.
    /// </summary>
    private string ReplaceTextWithIcons(string text)
    {
        var iconsToReplace = richTextsPS4;

        if (Settings.ConnectedController == Settings.ControllerType.PS4)
        {
            iconsToReplace = richTextsPS4;
        }
        else if (Settings.ConnectedController == Settings.ControllerType.XBOX)
        {
            iconsToReplace = richTextsXbox;
        }
        Debug.LogError("Relpace Icons: " + Settings.ConnectedController);

        foreach (var replaceIcon in iconsToReplace)
        {
            Debug.LogError("Relpace Icons: " + replaceIcon.Key);
            text = text.Replace(replaceIcon.Key, replaceIcon.Value);
        }

        return text;
    }

    /// <summary>
    /// Inserts at index wrappedText.Length, so the argument must be at least that long; the only
    /// caller passes wrappedText itself, which puts the tag at the end.
    /// </summary>
    private string MaterialTags(string text)
    {
        text = text.Insert(wrappedText.Length, "<material=1></material>");
        return text;
    }

    /// <summary>
    /// Splits on spaces and replaces each word that starts with "{" or "[{" with "[name] "; every
    /// word gets a trailing space added. Only the part before "}" is kept: "{Jump}," gives "{Jump",
    /// so the comma is lost. "[{Jump}]" gives "{Jump}". A keyword word with no "}" makes Substring
    /// throw.
    /// </summary>
    private string CheckForKeywords(string text)
    {
        bool hasKeywords = text.Contains("{");

        if (!hasKeywords)
        {
            return text;
        }

        switch (LocalizationManager.ActiveLanguage.language)
        {
            // Traditional Chinese text has no spaces around keywords, so spaces are added around
            // the braces to let the split isolate them: "{Jump}X" becomes " {Jump} X".
            case "Traditional Chinese":
            {
                text = text.Replace("{", " {");
                text = text.Replace("}", "} ");
                break;
            }
        }

        string[] words = text.Split(new char[]
        {
            ' '
        });

        StringBuilder stringBuilder = new StringBuilder();

        foreach (string word in words)
        {
            bool isKeyword = false;
            bool isBracketed = false;

            if (word.StartsWith("{"))
            {
                isKeyword = true;
            }
            else if (word.StartsWith("[{"))
            {
                isKeyword = true;
                isBracketed = true;
            }

            if (!isKeyword)
            {
                stringBuilder.AppendFormat("{0}{1}", word, " ");
                continue;
            }

            int length = word.IndexOf("}");
            string keyword = word.Substring((!isBracketed) ? 0 : 1, length);
            string keyName;

            // In keyboard mode, the key name passes through LocalizedArabicKeyCodes.Get whatever
            // the active language is.
            if (Settings.UseJoystick)
            {
                keyName = GetKeywordGamepad(keyword);
            }
            else
            {
                keyName = GetKeyword(keyword);
                keyName = LocalizedArabicKeyCodes.Get(keyName);
            }

            stringBuilder.AppendFormat("{0}{1}{2}{3}", new object[]
            {
                "[",
                keyName,
                "]",
                " "
            });
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Strips braces and brackets, looks up the action case-insensitively and returns the name of
    /// the key bound to it. An unknown action is logged and gives "None", because keyCode stays
    /// KeyCode.None.
    /// </summary>
    private string GetKeyword(string keyword)
    {
        if (keyCodeValues == null)
        {
            keyCodeValues = (from KeybindingsMapper.Action key in Enum.GetValues(typeof(KeybindingsMapper.Action))
                select key).ToArray<KeybindingsMapper.Action>();
        }

        KeyCode keyCode = KeyCode.None;
        keyword = keyword.Replace("{", string.Empty);
        keyword = keyword.Replace("}", string.Empty);
        keyword = keyword.Replace("[", string.Empty);
        keyword = keyword.Replace("]", string.Empty);

        // First throws InvalidOperationException when no action name matches, and that is the only
        // exception caught here.
        try
        {
            KeybindingsMapper.Action action =
                keyCodeValues.First((KeybindingsMapper.Action key) =>
                    string.Equals(key.ToString(), keyword,
                        StringComparison.OrdinalIgnoreCase));

            keyCode = KeybindingsMapper.GetKeyCodeFromAction(action);
        }
        catch (InvalidOperationException ex)
        {
            Debug.LogError("No KeyCode with the value '" + keyword + "' was found. \n" + ex.Message);
        }

        if (specialKeys.ContainsKey(keyCode))
        {
            return specialKeys[keyCode];
        }

        return keyCode.ToString();
    }

    /// <summary>
    /// Enum.Parse is case-sensitive here. An invalid name gives "None", an action with no joystick
    /// binding gives "Not bound", and otherwise the result is the Handle of the bound control on
    /// InControl's active device.
    /// </summary>
    private string GetKeywordGamepad(string keyword)
    {
        keyword = keyword.Replace("{", string.Empty);
        keyword = keyword.Replace("}", string.Empty);
        KeybindingsMapper.Action action;

        try
        {
            action = (KeybindingsMapper.Action) Enum.Parse(typeof (KeybindingsMapper.Action), keyword);
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format("Keyword '{0}' is not valid!!\n{1}", keyword, ex));
            return "None";
        }

        bool notBound = !KeybindingsMapper.HasJoystickBindingForAction(action);

        if (notBound)
        {
            return "Not bound";
        }

        InControl.InputControlType joystickButtonForAction =
            KeybindingsMapper.GetJoystickButtonForAction(action);

        InControl.InputControl control = InControl.InputManager.ActiveDevice.GetControl(joystickButtonForAction);

        return control.Handle;
    }

    /// <summary>
    /// Reloads each queued collection by name into the same index, so currentDatasetID and
    /// activeLineID stay valid. The matching DatasetID gets the new collectionID. If
    /// previousCollectionID pointed at one of the queued collections, it follows that collection's
    /// reloaded ID.
    /// </summary>
    protected virtual void CheckForLanguageChange()
    {
        if (activeLanguage == LocalizationManager.ActiveLanguage.language &&
            activeAudioLanguage == LocalizationManager.ActiveAudioLanguage.language)
        {
            return;
        }

        for (int i = 0; i < collection.Count; i++)
        {
            bool wasPreviousCollection = collection[i].collectionID == previousCollectionID;
            collection[i] = GetSubtitleCollection(collection[i].collectionName);
            activeDatasetIDList[i].id = collection[i].collectionID;

            if (wasPreviousCollection)
            {
                previousCollectionID = collection[i].collectionID;
            }
        }

        activeLanguage = LocalizationManager.ActiveLanguage.language;
        activeAudioLanguage = LocalizationManager.ActiveAudioLanguage.language;
    }

    /// <summary>
    /// Immediate-mode variant that draws the label with GUI.Label. For example, with MiddleCenter
    /// on a 1920×1080 screen and text measuring 400×50, the label rectangle starts at (960 − 200,
    /// 540 − 25), which is (760, 515).
    /// </summary>
    protected void _OnGUIShowText(GUIAlignment guiAlignment, float fadeInTime, float fadeOutTime, int maxCharactersPerLine)
    {
        if (skin != null)
        {
            GUI.skin = skin;
        }

        if (guiStartup)
        {
            InitiateGUI(fadeInTime, fadeOutTime, maxCharactersPerLine);
        }

        if (fadeIn)
        {
            fadeIn = FadeGUI(0f, 1f, fadeInSpeed);
        }

        if (SpawnManager.IsDead || duration - fadeOutTime < Time.time)
        {
            if (fadeOut)
            {
                fadeOut = FadeGUI(1f, 0f, fadeOutSpeed);

                if (!fadeOut)
                {
                    GUI.color = Color.clear;
                }
            }
            else
            {
                GUI.color = Color.clear;
            }
        }

        Vector4 anchor = AlignmentSwitch(guiAlignment);
        float x = Screen.width * anchor.x - textDimensions.x * anchor.z;
        float y = Screen.height * anchor.y - textDimensions.y * anchor.w;
        GUI.Label(new Rect(x, y, textDimensions.x, textDimensions.y), wrappedText, GUI.skin.GetStyle(styleType));
        GUI.color = Color.white;
    }

    /// <summary>
    /// ResetValues calls this hook before clearing anything, so overrides can still read the
    /// current queue.
    /// </summary>
    protected virtual void CustomResetValues()
    {
        Debug.Log("No custom override");
    }

    /// <summary>
    /// Sets when the current line ends: now plus the line's wait plus the collection's delay. At
    /// Time.time 10 with wait 3 and delay 0.5, duration is 13.5; with wait −1 it uses
    /// defaultWaitTime and gives 14.5. An overridden entry keeps its current duration.
    /// </summary>
    protected virtual void SetDuration()
    {
        if (activeDatasetIDList[currentDatasetID].overrideThis)
        {
            return;
        }

        float wait = collection[currentDatasetID].GetSubtitleData(activeLineID).wait;
        
        if (wait > -1f)
        {
            duration = Time.time + wait + activeDatasetIDList[currentDatasetID].delay;
        }
        else
        {
            duration = Time.time + defaultWaitTime + activeDatasetIDList[currentDatasetID].delay;
        }
    }

    /// <summary>
    /// True when the named collection is the most recent one to finish. If the lookup throws, the
    /// result is true only if the name is not in the queue.
    /// </summary>
    public bool IsFinished(string collectionName)
    {
        try
        {
            SubtitleDataCollection levelData = LocalizationManager.GetLevelData(collectionName);
            return previousCollectionID == levelData.collectionID;
        }
        catch (Exception)
        {
            return !collection.Exists((SubtitleDataCollection c) => c.collectionName == collectionName);
        }
    }

    /// <summary>
    /// id is a zero-based index into the reloaded collection's line list.
    /// </summary>
    public float GetWaitTime(string collectionName, int id)
    {
        SubtitleDataCollection subtitleCollection = GetSubtitleCollection(collectionName);
        return subtitleCollection.collection[id].wait;
    }

    /// <summary>
    /// Advances to the next line, or to the next collection when the current one has no more lines,
    /// and resets when the queue is exhausted. A start delay is applied only when a collection
    /// begins.
    /// </summary>
    protected void GetNext()
    {
        CheckForLanguageChange();
        bool outOfRange = collection == null || collection.Count < currentDatasetID || activeDatasetIDList.Count < currentDatasetID ||
                          currentDatasetID < 0;

        if (outOfRange)
        {
            ResetValues();
            return;
        }

        if (activeLineID == -1 && collection.Count <= 1)
        {
            activeLineID++;
            delay = Time.time + activeDatasetIDList[currentDatasetID].delay;
        }
        else if (activeLineID + 1 < collection[currentDatasetID].collection.Count)
        {
            ++activeLineID;
        }
        else if (currentDatasetID + 1 < collection.Count)
        {
            // Records the finishing collection before moving on, so IsFinished reports it while
            // the next collection plays.
            previousCollectionID = activeDatasetIDList[currentDatasetID].id;
            collection[currentDatasetID].playFromPosition = null;
            ++currentDatasetID;
            delay = Time.time + activeDatasetIDList[currentDatasetID].delay;
            activeLineID = 0;
        }
        else
        {
            ResetValues();
            return;
        }

        SetDuration();
    }

    /// <summary>
    /// Marks every queued entry so that SetDuration keeps its end time. Setting duration to 0 puts
    /// the current line past the fade-out threshold at once. Collections posted after this call get
    /// overrideThis false.
    /// </summary>
    protected void Override()
    {
        foreach (DatasetID current in this.activeDatasetIDList)
        {
            current.overrideThis = true;
        }
        this.duration = 0f;
    }

    /// <summary>
    /// Marks the current collection finished, clears its play position, empties the queue and
    /// rewinds the indexes. guiStartup is set so the next show rebuilds the text.
    /// </summary>
    protected void ResetValues()
    {
        CustomResetValues();
        guiStartup = true;

        if (activeDatasetIDList.Count > 0)
        {
            previousCollectionID = activeDatasetIDList[currentDatasetID].id;
            
            if (collection.Count > currentDatasetID)
            {
                collection[currentDatasetID].playFromPosition = null;
            }
            else
            {
                Debug.LogWarning("Collection ID: " + currentDatasetID + " could not be found.");
            }
        }

        if (collection != null)
        {
            collection.Clear();
        }

        activeDatasetIDList.Clear();
        activeLineID = -1;
        currentDatasetID = 0;
    }

    public void ResetGUI()
    {
        ResetValues();
    }

    /// <summary>
    /// OnGUIShowText then sees the mesh text differ and writes the empty string into it.
    /// </summary>
    public void ClearText()
    {
        wrappedText = string.Empty;
    }

    /// <summary>
    /// Replays deferred posts only once the caches match. In that state PostToScreen never adds to
    /// delayList, so the list is not modified while the loop runs over it.
    /// </summary>
    private void DelayedPostToScreen()
    {
        if (activeLanguage != LocalizationManager.ActiveLanguage.language || activeAudioLanguage != LocalizationManager.ActiveAudioLanguage.language)
        {
            return;
        }

        if (delayList.Count == 0)
        {
            return;
        }

        foreach (DelayedPostToScreenVariables current in delayList)
        {
            PostToScreen(current.collectionName, current.playFromPosition, current.overrideAll, current.delay);
        }

        delayList.Clear();
    }

    /// <summary>
    /// Defers the post if the cached languages are stale and drops it if loading fails. Otherwise
    /// it adds the collection and its settings to the queue. Playback starts only when this is the
    /// only queued collection; any later one waits for GetNext to reach it.
    /// </summary>
    public void PostToScreen(string collectionName, bool overrideAll = false, float delay = 0f, bool bypassEffects = false, bool hideText = false)
    {
        if (activeLanguage != LocalizationManager.ActiveLanguage.language || activeAudioLanguage != LocalizationManager.ActiveAudioLanguage.language)
        {
            delayList.Add(new DelayedPostToScreenVariables(collectionName, null, overrideAll, delay));
            return;
        }

        SubtitleDataCollection subtitleCollection = GetSubtitleCollection(collectionName);

        if (subtitleCollection == null)
        {
            return;
        }

        // This overload overrides only when something is already queued, whereas the Transform
        // overload always calls Override.
        if (overrideAll && collection.Count > 0)
        {
            Override();
        }

        collection.Add(subtitleCollection);
        activeDatasetIDList.Add(new DatasetID(subtitleCollection.collectionID, delay, bypassEffects, false, hideText));

        if (collection.Count <= 1)
        {
            GetNext();
        }
    }

    public void PostToScreen(string collectionName, Transform playFromPosition, bool overrideAll = false, float delay = 0f, bool bypassEffects = false, bool hideText = false)
    {
        if (activeLanguage != LocalizationManager.ActiveLanguage.language || activeAudioLanguage != LocalizationManager.ActiveAudioLanguage.language)
        {
            delayList.Add(new DelayedPostToScreenVariables(collectionName, playFromPosition, overrideAll, delay));
            return;
        }

        SubtitleDataCollection subtitleCollection = GetSubtitleCollection(collectionName);

        if (subtitleCollection == null)
        {
            return;
        }

        if (overrideAll)
        {
            Override();
        }

        // Stores the position on the loaded collection object; GetNext and ResetValues set it back
        // to null when the collection ends.
        subtitleCollection.playFromPosition = playFromPosition;
        collection.Add(subtitleCollection);
        activeDatasetIDList.Add(new DatasetID(subtitleCollection.collectionID, delay, bypassEffects, false, hideText));

        if (collection.Count <= 1)
        {
            GetNext();
        }
    }

    public virtual SubtitleData GetSubtitleData(int collectionID, int dataId)
    {
        if (collectionID < 1)
        {
            collectionID = 1;
        }

        if (dataId < 1)
        {
            dataId = 1;
        }

        SubtitleDataCollection levelData = LocalizationManager.GetLevelData(collectionID);
        return levelData.GetSubtitleData(dataId);
    }

    /// <summary>
    /// Pairs each text line with the audio and wait of the line at the same index in the
    /// audio-language data. The audio data must have at least as many lines; any exception is
    /// logged and gives null, which callers treat as nothing to show.
    /// </summary>
    public virtual SubtitleDataCollection GetSubtitleCollection(string collectionName)
    {
        try
        {
            SubtitleDataCollection levelData = LocalizationManager.GetLevelData(collectionName);
            SubtitleDataCollection levelAudioData = LocalizationManager.GetLevelAudioData(collectionName);

            for (int i = levelData.collection.Count - 1; i >= 0; i--)
            {
                levelData.collection[i].audio = levelAudioData.collection[i].audio;
                levelData.collection[i].wait = levelAudioData.collection[i].wait;
            }

            return levelData;
        }
        catch(Exception ex)
        {
            Debug.LogError(ex.Message + " - CollectionName: " + collectionName);
            return null;
        }
    }

    /// <summary>
    /// Markup or brackets turn off wrapping, because character counts would include tags. In
    /// Japanese, a space is added after sentence-ending punctuation so lines can break there, and
    /// it is removed after wrapping.
    /// </summary>
    protected string LineWrap(int maxLineWidth, string textString)
    {
        if (textString.Contains('<') || textString.Contains('>') || textString.Contains('[') || textString.Contains(']'))
        {
            return textString;
        }

        // New line rule...
        if (LocalizationManager.IsJapanese)
        {
            textString = textString.Replace("。", "。 ");
            textString = textString.Replace("！", "！ ");
            textString = textString.Replace("？", "？ ");
        }

        string[] words = textString.Split(new char[]
        {
            ' '
        });

        string text = string.Empty;
        int lineLength = 0;
        
        foreach (string word in words)
        {
            // Each word is added with a leading space, which is stripped at the end. Example with
            // maxLineWidth 10 and "ab cd efghijk": " ab" (lineLength 3), " ab cd" (lineLength 6), then 6 + 7 + 1
            // = 14 > 10, so "efghijk" starts a new line, giving "ab cd\nefghijk". A word longer
            // than the limit is never split; it gets a line of its own.
            if (lineLength + word.Length + 1 <= maxLineWidth)
            {
                text = text + " " + word;
                lineLength += word.Length + 1;
            }
            else
            {
                text = text + "\n" + word;
                lineLength = word.Length;
            }
        }

        if (LocalizationManager.IsJapanese)
        {
            text = text.Replace("。 ", "。");
            text = text.Replace("！ ", "！");
            text = text.Replace("？ ", "？");
        }

        // Drops the leading separator. If the first word alone exceeded the width, that separator
        // is "\n": with width 5 and "abcdefg", "\nabcdefg" becomes "abcdefg".
        return text.Remove(0, 1);
    }

    /// <summary>
    /// Adds deltaTime × speed to the shared fadeTime and applies the interpolated alpha, returning
    /// true while progress is below 1. At 1 or more it resets fadeTime to 0 and returns false
    /// without applying the final alpha. For example, at speed 2, a fade-in shows alpha 0.5 after
    /// 0.25 seconds.
    /// </summary>
    protected bool FadeGUI(float startLevel, float endLevel, float time)
    {
        fadeTime += Time.deltaTime * time;

        if (fadeTime < 1.0)
        {
            var color = LerpAlpha(startLevel, endLevel, fadeTime);
            GUI.color = color;
            guiTextMesh.color = GUI.color;
            SetMaterialColors(color);
            return true;
        }

        fadeTime = 0f;
        return false;
    }

    /// <summary>
    /// Keeps the current GUI.color RGB and changes only the alpha.
    /// </summary>
    protected Color LerpAlpha(float startLevel, float endLevel, float time)
    {
        float a = Mathf.Lerp(startLevel, endLevel, time);
        return new Color(GUI.color.r, GUI.color.g, GUI.color.b, a);
    }

    /// <summary>
    /// A fadeTime of 0.5 gives speed 2 per second.
    /// </summary>
    protected void SetFadeValues(float fadeTime, out float fadeSpeed, out bool shouldFade)
    {
        if (fadeTime > 0f)
        {
            fadeSpeed = 1f / fadeTime;
            shouldFade = true;
        }
        else
        {
            fadeSpeed = 0f;
            shouldFade = false;
        }
    }

    /// <summary>
    /// Returns (screen x, screen y, text x, text y) as fractions. The screen pair is where the
    /// anchor sits on screen, and the text pair is the fraction of the text size pulled back from
    /// it. The top and bottom y values (−0.1 and 1.2) lie outside 0–1. Any value not in the enum
    /// falls back to MiddleCenter.
    /// </summary>
    protected Vector4 AlignmentSwitch(GUIAlignment alignment)
    {
        float leftScreenX = 0.05f;
        float centerScreenX = 0.5f;
        float rightScreenX = 0.95f;
        float topScreenY = -0.1f;
        float middleScreenY = 0.5f;
        float bottomScreenY = 1.2f;
        float leftTextX = 0f;
        float centerTextX = 0.5f;
        float rightTextX = 1f;
        float topTextY = 0f;
        float middleTextY = 0.5f;
        float bottomTextY = 1f;

        switch (alignment)
        {
            case GUIAlignment.TopRight:
                return new Vector4(rightScreenX, topScreenY, rightTextX, topTextY);

            case GUIAlignment.TopCenter:
                return new Vector4(centerScreenX, topScreenY, centerTextX, topTextY);

            case GUIAlignment.TopLeft:
                return new Vector4(leftScreenX, topScreenY, leftTextX, topTextY);

            case GUIAlignment.MiddleRight:
                return new Vector4(rightScreenX, middleScreenY, rightTextX, middleTextY);

            case GUIAlignment.MiddleCenter:
                return new Vector4(centerScreenX, middleScreenY, centerTextX, middleTextY);

            case GUIAlignment.MiddleLeft:
                return new Vector4(leftScreenX, middleScreenY, leftTextX, middleTextY);

            case GUIAlignment.BottomRight:
                return new Vector4(rightScreenX, bottomScreenY, rightTextX, bottomTextY);

            case GUIAlignment.BottomCenter:
                return new Vector4(centerScreenX, bottomScreenY, centerTextX, bottomTextY);

            case GUIAlignment.BottomLeft:
                return new Vector4(leftScreenX, bottomScreenY, leftTextX, bottomTextY);

            default:
                return new Vector4(centerScreenX, middleScreenY, centerTextX, middleTextY);
        }
    }

    /// <summary>
    /// Puts the remembered background back into skin, not into GUI.skin.
    /// </summary>
    private void OnDestroy()
    {
        if (originalTexture != null && skin != null)
        {
            skin.label.normal.background = originalTexture;
        }
    }
}

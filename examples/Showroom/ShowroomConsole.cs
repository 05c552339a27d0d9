/*
 * Turns typed lines into actions on the demo scene and returns the resulting text. Execute splits
 * a line, lets a few frames pass after it succeeds, and turns bad input into a message. Run sends
 * target-free verbs straight to the controller or Player; every other verb resolves its second
 * word with Find and sends pointer input through Player. Find walks every transform depth-first
 * through AllInOrder and counts only active matches, so "#N" follows that order. Screen walks the
 * overlay panels with Describe and CardLine and appends DemoScene.DescribeCar, which also uses
 * Rgb.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using QualeVo.RCCP.Garage;
using QualeVo.RCCP.Tuner;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Showroom
{
    /// <summary>
    /// The showroom's typed commands: pointer input on named objects, waiting, a text view of the
    /// screen, and the controller's public calls a game makes. Each line runs, then a few frames
    /// pass, as they would between a player's actions.
    /// </summary>
    public class ShowroomConsole
    {
        /// <summary>
        /// Printed after an unknown verb and after any command that fails to parse, so its wording
        /// is part of the console's error output.
        /// </summary>
        public const string Help =
            "commands: screen | car | click NAME | enter NAME | exit NAME | hover NAME | drag NAME DX DY | scroll NAME AMOUNT\n" +
            "          pinch NAME DISTANCE | slide NAME VALUE | wait SECONDS | open | close | economy on|off | add AMOUNT\n" +
            "          resetcar | resetprogress | quit      (NAME may be a path 'Parent/Child' and end in '#N' for the Nth match)";

        /// <summary>
        /// The scene supplies the controller, the overlay and the car description for every
        /// command.
        /// </summary>
        private readonly DemoScene scene;

        public ShowroomConsole(DemoScene scene) { this.scene = scene; }

        /// <summary>Runs one command line and returns what it printed.</summary>
        public string Execute(string line)
        {
            // A null line counts as empty, and runs of spaces collapse. For example, "  click
            // Buy " gives ["click", "Buy"].
            string[] words = (line ?? "").Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            // Missing arguments surface as IndexOutOfRangeException from the word array, and bad
            // numbers as FormatException. Both become a message plus Help, and no frames run after
            // a failed line. Other exception types are not caught.
            try
            {
                // Only the verb is lower-cased. Object names and arguments keep their case, so
                // names must match exactly.
                string result = Run(words[0].ToLowerInvariant(), words);
                Player.Run(0.05f);
                return result;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                return "? " + e.Message + "\n" + Help;
            }
        }

        /// <summary>
        /// The first switch handles verbs that need no target. Any other verb falls through to Find
        /// on its second word.
        /// </summary>
        private string Run(string verb, string[] w)
        {
            RCCPT_TunerController controller = scene.Controller;
            switch (verb)
            {
                case "help": return Help;
                case "screen": return Screen();
                case "car": return scene.DescribeCar();
                case "wait": Player.Run(Number(w[1])); return "waited " + w[1] + " s";
                // IsActive is read after OpenGarage, so the reply reflects whether the garage
                // actually opened.
                case "open": controller.OpenGarage(); return RCCPT_TunerController.IsActive ? "garage open" : "garage not opened";
                case "close": controller.CloseGarage(); return "garage closed";
                // Any word other than "on" disables the economy. For example, "economy yes" turns
                // it off while replying "economy yes".
                case "economy": controller.SetEconomyEnabled(w[1] == "on"); return "economy " + w[1];
                // The cast drops the fraction: "add 12.9" adds 12, but the reply still echoes
                // "12.9".
                case "add": controller.AddCurrency((int)Number(w[1])); return "added " + w[1];
                case "resetcar": controller.ResetVehicleToStock(); return "car reset to stock";
                case "resetprogress": controller.ResetProgress(); return "progress reset";
            }

            // A verb that is not handled above needs a second word, or w[1] throws and Execute
            // shows Help.
            GameObject target = Find(w[1]);
            // Only objects active in the hierarchy can match. An unknown verb whose name resolves
            // to nothing gets this reply rather than "unknown command".
            if (target == null) return "no active object named '" + w[1] + "'";
            bool delivered;
            switch (verb)
            {
                case "click": delivered = Player.Click(target); break;
                case "enter": delivered = Player.Enter(target); break;
                case "exit": delivered = Player.Exit(target); break;
                // Hover enters, then runs 0.3 s of frames before the 0.05 s Execute adds, giving
                // time-based hover effects frames to run.
                case "hover":
                    delivered = Player.Enter(target);
                    Player.Run(0.3f);
                    break;
                case "drag": delivered = Player.Drag(target, new Vector2(Number(w[2]), Number(w[3]))); break;
                case "scroll": delivered = Player.Scroll(target, Number(w[2])); break;
                case "pinch": delivered = Player.Pinch(target, Number(w[2])); break;
                // The slider value is set directly, not by dragging. It is set only when a slider
                // exists on the target or its children, can receive the pointer and is
                // interactable.
                case "slide":
                {
                    Slider slider = target.GetComponentInChildren<Slider>();
                    delivered = slider != null && Player.CanReceivePointer(slider.gameObject) && slider.IsInteractable();
                    if (delivered) slider.value = Number(w[2]);
                    break;
                }
                // Reached only when the name resolved, so a misspelt verb with a valid name shows
                // Help here.
                default: return "unknown command '" + verb + "'\n" + Help;
            }
            // Player's result decides the wording. A blocked action names the target but changes
            // nothing.
            return delivered ? verb + " " + target.name : verb + " " + target.name + ": blocked (inactive, locked or not interactable)";
        }

        /// <summary>
        /// Parses with the invariant culture, so "0.5" works in any locale and "0,5" throws
        /// FormatException.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        // ------------------------------------------------------------------ lookup

        /// <summary>The Nth (default first) object active in the hierarchy whose name, or path suffix, matches.</summary>
        public static GameObject Find(string spec)
        {
            // A '#' counts only after the first character, so a name starting with '#' is taken
            // literally. For example, "Buy#2" asks for the second match of "Buy". A non-numeric
            // suffix throws FormatException, and "#0" never matches.
            int wanted = 1;
            int hash = spec.LastIndexOf('#');
            if (hash > 0) { wanted = int.Parse(spec.Substring(hash + 1), CultureInfo.InvariantCulture); spec = spec.Substring(0, hash); }
            // Each '/' segment must match one ancestor level, read from the end.
            string[] path = spec.Split('/');
            int seen = 0;
            foreach (Transform t in AllInOrder())
            {
                // Inactive objects are skipped before counting, so "#2" means the second active
                // match.
                if (!t.gameObject.activeInHierarchy || !Matches(t, path)) continue;
                if (++seen == wanted) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Walks from the last segment up through parents. "Panel/Buy" matches any Buy whose direct
        /// parent is Panel, at any depth; the path need not start at a root. Running out of parents
        /// fails the match.
        /// </summary>
        private static bool Matches(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != path[i]) return false;
            return true;
        }

        /// <summary>
        /// Yields every transform, inactive ones included, depth-first with each parent before its
        /// children. Roots come in instance-id order and children in sibling order, because both
        /// are pushed onto the stack reversed.
        /// </summary>
        private static IEnumerable<Transform> AllInOrder()
        {
            List<Transform> roots = new List<Transform>();
            foreach (Transform t in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.InstanceID))
                if (t.parent == null) roots.Add(t);
            Stack<Transform> stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t;
                for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
            }
        }

        // ------------------------------------------------------------------ the screen

        /// <summary>A text view of what the player sees: the overlay's active texts, fills and states, and the car.</summary>
        public string Screen()
        {
            // When the overlay root is missing or inactive, one line says it is hidden and only
            // the car description follows.
            StringBuilder sb = new StringBuilder();
            RCCPT_TunerUI ui = scene.UI;
            if (ui.contentRoot == null || !ui.contentRoot.activeInHierarchy)
                sb.AppendLine("[garage overlay hidden]");
            else
            {
                RCCPT_Theme theme = scene.Controller.Theme;
                foreach (Transform panel in ui.contentRoot.transform)
                {
                    // The backdrop and viewport panels are always left out, as are inactive
                    // panels.
                    if (!panel.gameObject.activeInHierarchy || panel.name == "Backdrop" || panel.name == "Viewport") continue;
                    StringBuilder body = new StringBuilder();
                    // A closed cart drawer sits slid off screen; only its confirm overlay can show.
                    bool cartClosed = ui.cartDrawer != null && panel == ui.cartDrawer.transform && !ui.cartDrawer.IsOpen;
                    // For a closed cart drawer, the child named "Drawer" is skipped and a note is
                    // put first. Because of the note, a closed drawer's body is never empty and
                    // always prints.
                    Describe(panel, theme, body, "  ", cartClosed ? "Drawer" : null);
                    if (cartClosed) body.Insert(0, "  (drawer closed)\n");
                    // Other panels with nothing visible to describe produce no header.
                    if (body.Length == 0) continue;
                    CanvasGroup group = panel.GetComponent<CanvasGroup>();
                    // A panel whose CanvasGroup does not block raycasts is marked locked, and its
                    // alpha is shown to two decimals.
                    string locked = group != null && !group.blocksRaycasts ? " (locked, alpha " + group.alpha.ToString("0.00", CultureInfo.InvariantCulture) + ")" : "";
                    sb.Append('[').Append(panel.name).Append(']').Append(locked).AppendLine();
                    sb.Append(body);
                }
            }
            sb.Append(scene.DescribeCar());
            // Trailing newlines are trimmed, so Execute's output ends on the last line of text.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Checks run in a fixed order: card, button, slider, text, filled image, swatch. Cards,
        /// buttons and sliders end the branch or handle their own children. The skip name applies
        /// only to direct children of this node.
        /// </summary>
        private static void Describe(Transform node, RCCPT_Theme theme, StringBuilder sb, string indent, string skip = null)
        {
            foreach (Transform child in node)
            {
                GameObject go = child.gameObject;
                if (!go.activeInHierarchy || child.name == skip) continue;

                RCCPT_ItemCard card = go.GetComponent<RCCPT_ItemCard>();
                // A card prints as one line, and its children are not described separately.
                if (card != null) { sb.Append(indent).AppendLine(CardLine(card)); continue; }

                Button button = go.GetComponent<Button>();
                Slider slider = go.GetComponent<Slider>();
                TMP_Text text = go.GetComponent<TMP_Text>();
                Image image = go.GetComponent<Image>();

                if (button != null)
                {
                    TMP_Text label = child.Find("Label") != null ? child.Find("Label").GetComponent<TMP_Text>() : null;
                    // Only category, paint-mode and decal-location buttons can show as selected.
                    // They are selected when their image colour exactly equals the theme accent.
                    bool selectable = go.name.StartsWith("Category_") || go.name.StartsWith("PaintMode_") || go.name.StartsWith("DecalLocation_");
                    sb.Append(indent).Append('(').Append(go.name).Append(')');
                    // A button with empty or missing label text shows its image colour instead, as
                    // colour swatch buttons do.
                    if (label != null && label.text != "") sb.Append(" \"").Append(label.text).Append('"');
                    else if (image != null) sb.Append(' ').Append(Rgb(image.color));
                    if (!button.IsInteractable()) sb.Append(" [disabled]");
                    if (selectable && theme != null && image != null && image.color == theme.accent) sb.Append(" [selected]");
                    sb.AppendLine();
                    // The Label child is skipped on recursion, so its text is not printed a second
                    // time.
                    Describe(child, theme, sb, indent + "  ", "Label");
                    continue;
                }
                if (slider != null)
                {
                    sb.Append(indent).Append('<').Append(go.name).Append("> ").Append(slider.value.ToString("0.###", CultureInfo.InvariantCulture))
                      .Append(" in ").Append(slider.minValue.ToString("0.###", CultureInfo.InvariantCulture)).Append("..").Append(slider.maxValue.ToString("0.###", CultureInfo.InvariantCulture)).AppendLine();
                    continue;
                }
                // Newlines become " / " so each text stays on one output line. Empty texts fall
                // through to the image checks.
                if (text != null && text.text != "")
                    sb.Append(indent).Append(go.name).Append(": ").AppendLine(text.text.Replace("\n", " / "));
                else if (image != null && image.type == Image.Type.Filled)
                    sb.Append(indent).Append(go.name).Append(": ").Append(Bar(image.fillAmount)).AppendLine();
                else if (go.name == "PreviewSwatch" && image != null)
                    sb.Append(indent).Append(go.name).Append(": ").AppendLine(Rgb(image.color));
                Describe(child, theme, sb, indent + "  ");
            }
        }

        /// <summary>
        /// Builds one line per card. The price and swatch appear only when their objects are
        /// active, a CanvasGroup alpha below 1 adds "dimmed", and an active outline adds
        /// "PREVIEWING".
        /// </summary>
        private static string CardLine(RCCPT_ItemCard card)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('{').Append(card.name).Append("} ").Append(card.nameText != null ? card.nameText.text : "");
            if (card.priceText != null && card.priceText.gameObject.activeSelf) sb.Append(" | ").Append(card.priceText.text);
            if (card.swatchImage != null && card.swatchImage.gameObject.activeSelf) sb.Append(" | swatch ").Append(Rgb(card.swatchImage.color));
            CanvasGroup group = card.GetComponent<CanvasGroup>();
            if (group != null && group.alpha < 1f) sb.Append(" | dimmed");
            if (card.previewOutline != null && card.previewOutline.gameObject.activeSelf) sb.Append(" | PREVIEWING");
            return sb.ToString();
        }

        public static string Bar(float fill)
        {
            // Ten cells, rounded after clamping. For example, fill 0.46 gives RoundToInt(4.6) = 5,
            // so "[#####-----] 0.46". A fill of 1.3 draws ten cells but prints 1.30.
            int filled = Mathf.RoundToInt(Mathf.Clamp01(fill) * 10f);
            return "[" + new string('#', filled) + new string('-', 10 - filled) + "] " + fill.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static string Rgb(Color c)
        {
            // Converting to Color32 scales each channel to 0..255, and alpha is dropped. For
            // example, Color.red gives "#FF0000" and Color.white gives "#FFFFFF".
            return "#" + ((Color32)c).r.ToString("X2") + ((Color32)c).g.ToString("X2") + ((Color32)c).b.ToString("X2");
        }
    }
}

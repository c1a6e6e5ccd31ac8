// Stand-in for the Unity editor's inspector API: only the members the project's editors and drawer
// call, plus Editor.CreateEditor and Editor.Draw, the host's part. No window is drawn: each drawn row
// is recorded as a line of text (indent, label, value, and its Rect for EditorGUI calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class CustomEditor : Attribute
    {
        public readonly Type type;
        public CustomEditor(Type type) { this.type = type; }
    }

    public class CanEditMultipleObjects : Attribute { }

    public class CustomPropertyDrawer : Attribute
    {
        public readonly Type type;
        public CustomPropertyDrawer(Type type) { this.type = type; }
    }

    public class Editor : ScriptableObject
    {
        SerializedObject _serializedObject;
        public Object[] targets { get; private set; }
        public SerializedObject serializedObject => _serializedObject ??= new SerializedObject(targets);

        public virtual void OnInspectorGUI() { }

        // The editor class whose [CustomEditor] names the targets' type, or null when there is none.
        public static Editor CreateEditor(Object[] targets)
        {
            // Unlike this stub, Unity's CreateEditor falls back to its default inspector when no
            // [CustomEditor] matches, so it does not return null for that reason.
            var type = Find<CustomEditor>(a => a.type == targets[0].GetType());
            if (type == null)
            {
                return null;
            }
            var editor = (Editor)Activator.CreateInstance(type);
            editor.targets = targets;
            return editor;
        }

        internal static Type Find<T>(Func<T, bool> match) where T : Attribute
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == typeof(Editor).Assembly.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.GetCustomAttribute<T>() is T attribute && match(attribute));
        }

        // The host opens the inspector once, with the user's edits as field path = value.
        public List<string> Draw(Dictionary<string, string> edits)
        {
            EditorGUI.edits = edits;
            EditorGUI.rows.Clear();
            EditorGUILayout.y = 0;
            OnInspectorGUI();
            return EditorGUI.rows.ToList();
        }
    }

    public abstract class PropertyDrawer
    {
        public virtual float GetPropertyHeight(SerializedProperty property, GUIContent label) => EditorGUIUtility.singleLineHeight;
        public virtual void OnGUI(Rect position, SerializedProperty property, GUIContent label) { }
    }

    public class SerializedObject
    {
        internal readonly Object[] targets;
        internal readonly List<SerializedProperty> properties = new List<SerializedProperty>();
        public SerializedObject(Object[] targets) { this.targets = targets; }
        public SerializedProperty FindProperty(string name) => SerializedProperty.Find(this, new FieldInfo[0], targets[0].GetType(), name);
        public void Update() => properties.ForEach(p => p.Read());

        // Writes each changed value to every selected object.
        public bool ApplyModifiedProperties()
        {
            var modified = properties.Where(p => p.modified).ToList();
            // Nothing is recorded for undo here, whereas Unity's ApplyModifiedProperties registers
            // the change with Undo.
            modified.ForEach(p => p.Write());
            return modified.Count > 0;
        }
    }

    public class SerializedProperty
    {
        readonly SerializedObject _owner;
        readonly FieldInfo[] _path;
        object[] _values;
        internal bool modified;

        SerializedProperty(SerializedObject owner, FieldInfo[] path) { _owner = owner; _path = path; }

        internal static SerializedProperty Find(SerializedObject owner, FieldInfo[] parent, Type type, string name)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A public field marked [NonSerialized] still passes this check, whereas Unity does
            // not serialize it and FindProperty gives null.
            if (field == null || !field.IsPublic && !field.IsDefined(typeof(SerializeField)))
            {
                return null;
            }
            var property = new SerializedProperty(owner, parent.Append(field).ToArray());
            property.Read();
            owner.properties.Add(property);
            return property;
        }

        public string propertyPath => string.Join(".", _path.Select(f => f.Name));
        public string displayName
        {
            get
            {
                // Only leading underscores are trimmed; Unity's nicified names also drop an m_
                // prefix, so m_Speed reads M_Speed here but Speed in Unity.
                var words = Regex.Replace(_path.Last().Name.TrimStart('_'), "(?<=[a-z])(?=[A-Z])", " ");
                return char.ToUpper(words[0]) + words.Substring(1);
            }
        }
        internal Type type => _path.Last().FieldType;
        public bool hasMultipleDifferentValues => _values.Any(v => !Equals(v, _values[0]));
        public bool boolValue => (bool)_values[0];
        public SerializedProperty FindPropertyRelative(string name) => Find(_owner, _path, type, name);

        internal IEnumerable<SerializedProperty> children =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(f => FindPropertyRelative(f.Name)).Where(p => p != null).ToList();

        internal void Read() => _values = _owner.targets.Select(t => _path.Aggregate((object)t, (o, f) => f.GetValue(o))).ToArray();

        internal void Write()
        {
            foreach (var target in _owner.targets)
            {
                Set(target, 0);
            }
            modified = false;
        }

        // Structs on the path are copied, so each level is set back into the one above it.
        object Set(object obj, int depth)
        {
            var field = _path[depth];
            field.SetValue(obj, depth == _path.Length - 1 ? _values[0] : Set(field.GetValue(obj), depth + 1));
            return obj;
        }

        // Draws this property's row, taking the user's edit of it first.
        internal void Draw(GUIContent label, string rect = "")
        {
            if (EditorGUI.edits.TryGetValue(propertyPath, out var text))
            {
                var value = Parse(text);
                _values = _values.Select(v => value).ToArray();
                modified = true;
            }
            string shown = hasMultipleDifferentValues ? "—" : _values[0] is Object o ? o.name : Convert.ToString(_values[0] ?? "None", CultureInfo.InvariantCulture);
            EditorGUI.Row($"{(label?.text ?? displayName)}: {shown}{rect}");
        }

        object Parse(string text)
        {
            if (type == typeof(Vector3))
            {
                var f = text.Trim('(', ')').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(f[0], f[1], f[2]);
            }
            return type == typeof(LayerMask) ? (LayerMask)int.Parse(text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public static class EditorGUIUtility
    {
        public static bool wideMode;
        public static float singleLineHeight => 18;
    }

    public static class EditorStyles
    {
        public static readonly GUIStyle boldLabel = new GUIStyle();
    }

    public static class EditorGUI
    {
        public static int indentLevel;
        internal static Dictionary<string, string> edits = new Dictionary<string, string>();
        internal static readonly List<string> rows = new List<string>();

        internal static void Row(string text) => rows.Add(new string(' ', indentLevel * 2) + text);

        // A value typed past either end is clamped to it, as the slider's field does.
        public static void Slider(Rect position, SerializedProperty property, float leftValue, float rightValue)
        {
            if (edits.TryGetValue(property.propertyPath, out var text))
            {
                edits[property.propertyPath] = Mathf.Clamp(float.Parse(text, CultureInfo.InvariantCulture), leftValue, rightValue).ToString(CultureInfo.InvariantCulture);
            }
            PropertyField(position, property);
        }

        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label = null)
        {
            property.Draw(label, " " + position);
            // Always false here; Unity's version returns true when the property has children and
            // is expanded.
            return false;
        }

        public class PropertyScope : IDisposable
        {
            /// <summary>
            /// Does nothing here; Unity's PropertyScope begins and ends a property, which gives
            /// prefab-override styling and the field's context menu.
            /// </summary>
            public PropertyScope(Rect totalPosition, GUIContent label, SerializedProperty property) { }
            public void Dispose() { }
        }
    }

    public static class EditorGUILayout
    {
        const float Width = 300, Spacing = 2;
        internal static float y;

        public static void Space()
        {
            y += 6;
            EditorGUI.Row("");
        }

        public static void LabelField(string label, GUIStyle style = null)
        {
            y += EditorGUIUtility.singleLineHeight + Spacing;
            EditorGUI.Row(label);
        }

        public static bool PropertyField(SerializedProperty property, bool includeChildren) => PropertyField(property, null, includeChildren);

        // A property whose type has a [CustomPropertyDrawer] is drawn through it, at the height it asks.
        public static bool PropertyField(SerializedProperty property, GUIContent label = null, bool includeChildren = false)
        {
            var drawerType = Editor.Find<CustomPropertyDrawer>(a => a.type == property.type);
            if (drawerType != null)
            {
                var drawer = (PropertyDrawer)Activator.CreateInstance(drawerType, true);
                label ??= new GUIContent(property.displayName);
                var rect = new Rect(0, y, Width, drawer.GetPropertyHeight(property, label));
                y += rect.height + Spacing;
                drawer.OnGUI(rect, property, label);
                return false;
            }
            y += EditorGUIUtility.singleLineHeight + Spacing;
            property.Draw(label);
            if (includeChildren)
            {
                EditorGUI.indentLevel++;
                property.children.ToList().ForEach(c => PropertyField(c, null, true));
                EditorGUI.indentLevel--;
            }
            return false;
        }
    }
}

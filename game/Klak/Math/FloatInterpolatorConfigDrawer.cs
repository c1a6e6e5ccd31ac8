/*
 * Draws the inspector for a float interpolator config as three stacked rows: a time slider, a
 * curve field labelled Preset Curves, and a horizontal field.
 */
using UnityEngine;
using UnityEditor;

namespace Klak.Math
{
    [CustomPropertyDrawer(typeof(FloatInterpolator.Config))]
    internal class FloatInterpolatorConfigDrawer : PropertyDrawer
    {
        /// <summary>
        /// Reserves three single-line rows plus 6 units of margin, which must stay in step with the
        /// rows laid out in OnGUI.
        /// </summary>
        public override float GetPropertyHeight(
                SerializedProperty property,
                GUIContent label
            )
            => EditorGUIUtility.singleLineHeight * 3 + 6;

        public override void OnGUI(
            Rect position, SerializedProperty property, GUIContent label)
        {
            using (new EditorGUI.PropertyScope(position, label, property))
            {
                const float hlm = 2; // half line margin

                var line = new Rect(position);
                line.height = EditorGUIUtility.singleLineHeight;

                line.y = position.y;
                // The slider keeps time between 0 and 1.
                EditorGUI.Slider(line, property.FindPropertyRelative("time"), 0, 1);

                // Each later row sits one line height plus the 2-unit margin below the previous
                // one.
                line.y += line.height + hlm;
                EditorGUI.PropertyField(
                    line, property.FindPropertyRelative("curve"),
                    new GUIContent("Preset Curves")
                );

                line.y += line.height + hlm;
                EditorGUI.PropertyField(line, property.FindPropertyRelative("horizontal"));
            }
        }
    }
}

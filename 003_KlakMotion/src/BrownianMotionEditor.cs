using UnityEngine;
using UnityEditor;

namespace Klak.Motion
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(BrownianMotion))]
    public class BrownianMotionEditor : Editor
    {
        public override void OnInspectorGUI()
        {
            // Pull the current values of every selected object into the serialized copy before
            // drawing, so the fields never show stale data.
            serializedObject.Update();

            var efoffset = serializedObject.FindProperty("_extentOffset");
            var fextent = serializedObject.FindProperty("_extent");
            var efisNoise = serializedObject.FindProperty("_isNoise");
            var efrotation = serializedObject.FindProperty("_rotation");
            var efinterval = serializedObject.FindProperty("_interval");
            var efsmoothness = serializedObject.FindProperty("_smoothness");
            var ef_relative = serializedObject.FindProperty("_relative");


            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Brownian Motion", EditorStyles.boldLabel);
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(ef_relative);

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Translation");
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(efoffset);
            EditorGUILayout.PropertyField(fextent);

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Rotation");
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(efrotation, new GUIContent("Axis/angle"));

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Noise");
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(efisNoise);
            // Interval and smoothness only apply while noise is on. With a mixed multi-selection,
            // boolValue reflects just one object, so the sub-fields stay hidden until all selected
            // objects agree.
            if (!efisNoise.hasMultipleDifferentValues && efisNoise.boolValue)
            {
                // Raise the indent for the nested fields and restore it after, since indentLevel
                // is global editor state.
                EditorGUI.indentLevel++;
                EditorGUILayout.PropertyField(efinterval);
                EditorGUILayout.PropertyField(efsmoothness);
                EditorGUI.indentLevel--;
            }
            // Writes the edits back to all selected objects, with undo support; edits made above
            // are lost without this call.
            serializedObject.ApplyModifiedProperties();
        }
    }
}

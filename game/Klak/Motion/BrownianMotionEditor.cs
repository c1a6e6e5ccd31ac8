/*
 * Draws the inspector for BrownianMotion, grouping its serialized fields under Translation,
 * Rotation and Noise headings. Values are pulled from the selected objects first and written back
 * at the end, so edits made in between reach every selected object.
 */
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
            serializedObject.Update();

            // Each name must match a private field of BrownianMotion exactly, because FindProperty
            // returns null for a renamed field.
            var extentOffset = serializedObject.FindProperty("_extentOffset");
            var extent = serializedObject.FindProperty("_extent");
            var isNoise = serializedObject.FindProperty("_isNoise");
            var rotation = serializedObject.FindProperty("_rotation");
            var interval = serializedObject.FindProperty("_interval");
            var smoothness = serializedObject.FindProperty("_smoothness");
            var relative = serializedObject.FindProperty("_relative");


            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Brownian Motion", EditorStyles.boldLabel);
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(relative);

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Translation");
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(extentOffset);
            EditorGUILayout.PropertyField(extent);

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Rotation");
            EditorGUILayout.Space();

            // BrownianMotion passes a random vector within this range to Quaternion.Euler, so (10,
            // 10, 10) allows up to ten degrees either way on each axis.
            EditorGUILayout.PropertyField(rotation, new GUIContent("Axis/angle"));

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Noise");
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(isNoise);
            // Interval and smoothness only matter with noise on, and they stay hidden when the
            // selected objects disagree on it.
            if (!isNoise.hasMultipleDifferentValues && isNoise.boolValue)
            {
                EditorGUI.indentLevel++;
                EditorGUILayout.PropertyField(interval);
                EditorGUILayout.PropertyField(smoothness);
                EditorGUI.indentLevel--;
            }
            serializedObject.ApplyModifiedProperties();
        }
    }
}

/*
 * Draws the inspector for ConstantMotion under motion, rotation and self-avoid headings, syncing
 * the serialized fields with every selected object before and after drawing.
 */
using UnityEngine;
using UnityEditor;

namespace Klak.Motion
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(ConstantMotion))]
    public class ConstantMotionEditor : Editor
    {
        public override void OnInspectorGUI()
        {
            serializedObject.Update();
            var translateVelocity = serializedObject.FindProperty("_translateVelocity");
            var rotateAxis = serializedObject.FindProperty("_rotateAxis");
            var avoidanceFactor = serializedObject.FindProperty("_avoidanceFactor");
            var ignoreLayers = serializedObject.FindProperty("_ignoreLayers");
            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Constant Motion", EditorStyles.boldLabel);
            EditorGUILayout.Space();

            // Wide mode puts a vector's components on the same line as its label, and it is
            // switched back off so later fields keep the default layout.
            EditorGUIUtility.wideMode = true;
            EditorGUILayout.PropertyField(translateVelocity);
            EditorGUIUtility.wideMode = false;

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Rotation");
            EditorGUILayout.Space();

            EditorGUIUtility.wideMode = true;
            EditorGUILayout.PropertyField(rotateAxis, new GUIContent("Axis/angular velocity"));
            EditorGUIUtility.wideMode = false;

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Self-Avoid");
            EditorGUILayout.Space();

            // ConstantMotion uses this one value both as the seconds a half turn takes and as the
            // look-ahead multiplier, and zero turns avoidance off.
            EditorGUILayout.PropertyField(avoidanceFactor, new GUIContent("Turning time"));
            EditorGUILayout.PropertyField(ignoreLayers, true);
            serializedObject.ApplyModifiedProperties();
        }
    }
}

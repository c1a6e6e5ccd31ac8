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
            var tv = serializedObject.FindProperty("_translateVelocity");
            var rav = serializedObject.FindProperty("_rotateAxis");
            var an = serializedObject.FindProperty("_avoidanceFactor");
            var ef = serializedObject.FindProperty("_ignoreLayers");
            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Constant Motion", EditorStyles.boldLabel);
            EditorGUILayout.Space();

            // Wide mode keeps a vector field on one line beside its label. It is reset right after
            // so later fields keep the default layout.
            EditorGUIUtility.wideMode = true;
            EditorGUILayout.PropertyField(tv);
            EditorGUIUtility.wideMode = false;

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Rotation");
            EditorGUILayout.Space();

            EditorGUIUtility.wideMode = true;
            EditorGUILayout.PropertyField(rav, new GUIContent("Axis/angular velocity"));
            EditorGUIUtility.wideMode = false;

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Self-Avoid");
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(an, new GUIContent("Turning time"));
            // Passing true draws the property's children as well, rather than only its top-level
            // foldout.
            EditorGUILayout.PropertyField(ef, true);
            // Commits the edits to every selected object; skipping it discards the changes.
            serializedObject.ApplyModifiedProperties();
        }
    }
}

/*
 * Draws the inspector for SmoothFollow: the source transform, then a toggle for each filter, with
 * that filter's follower settings shown beneath it when it is on. Properties are refreshed from
 * the selection first and applied at the end, so changes reach every selected object.
 */
using UnityEngine;
using UnityEditor;

namespace Klak.Motion
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(SmoothFollow))]
    public class SmoothFollowEditor : Editor
    {
        public override void OnInspectorGUI()
        {
            serializedObject.Update();

            var source = serializedObject.FindProperty("_source");
            var positionFollower = serializedObject.FindProperty("_positionFollower");
            var rotationFollower = serializedObject.FindProperty("_rotationFollower");
            var usePositionFilter = serializedObject.FindProperty("_usePositionFilter");
            var useRotationFilter = serializedObject.FindProperty("_useRotationFilter");

            EditorGUILayout.Space();
            EditorGUILayout.LabelField("Klak/Motion/Smooth Follow", EditorStyles.boldLabel);
            EditorGUILayout.PropertyField(source);
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(usePositionFilter);

            // Follower settings show only when every selected object has the filter on, and a
            // mixed selection hides them.
            if (!usePositionFilter.hasMultipleDifferentValues && usePositionFilter.boolValue)
            {
                EditorGUI.indentLevel++;
                // SmoothFollow reads time and horizontal from this config, and a time of zero or
                // less makes the follow immediate.
                EditorGUILayout.PropertyField(positionFollower);
                EditorGUI.indentLevel--;
            }

            EditorGUILayout.PropertyField(useRotationFilter);

            if (!useRotationFilter.hasMultipleDifferentValues && useRotationFilter.boolValue)
            {
                EditorGUI.indentLevel++;
                EditorGUILayout.PropertyField(rotationFollower);
                EditorGUI.indentLevel--;
            }

            serializedObject.ApplyModifiedProperties();
        }
    }
}

using UnityEngine;

namespace Klak.Test
{
    // Just change the material colors automatically for demo
    public class MaterialChanger : MonoBehaviour
    {
        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so this loop lasts as long as the
        /// component is active.
        /// </summary>
        System.Collections.IEnumerator Start()
        {
            while (true)
            {
                yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
                // The material property hands back a per-renderer instance, so only this object
                // changes colour.
                GetComponent<Renderer>().material.color = Random.ColorHSV();
            }
        }
    }
} // namespace Klak.Test

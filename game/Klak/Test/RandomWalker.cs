/*
 * Every second, a coroutine snaps the object's local rotation to a new random orientation,
 * repeating indefinitely.
 */
using UnityEngine;

namespace Klak.Test
{
    // Just rotate the object by using random numbers
    public class RandomWalker : MonoBehaviour
    {
        System.Collections.IEnumerator Start()
        {
            while (true)
            {
                // The wait comes first, so the initial rotation stays for one second.
                yield return new WaitForSeconds(1);

                var r = new Vector3(
                    Random.Range(-180.0f, 180.0f),
                    Random.Range(-180.0f, 180.0f),
                    Random.Range(-180.0f, 180.0f)
                );

                // This replaces the rotation rather than adding to it.
                transform.localRotation = Quaternion.Euler(r);
            }
        }
    }
} // namespace Klak.Test

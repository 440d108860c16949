/*
 * Shows a flash object for a given number of seconds, then hides it. A new call stops the previous
 * timer, so the full duration starts over.
 */
using TMPro;
using UnityEngine;

namespace CapybaraServicePrototype
{
    public class CSStatue : MonoBehaviour
    {
        public GameObject flashObject;
        public TMP_Text labelText;

        public void Flash(float seconds)
        {
            if (flashObject == null) return;
            StopAllCoroutines();
            StartCoroutine(FlashRoutine(seconds));
        }

        System.Collections.IEnumerator FlashRoutine(float seconds)
        {
            flashObject.SetActive(true);
            yield return new WaitForSeconds(seconds);
            flashObject.SetActive(false);
        }
    }
}

/*
 * Base for objects a player can interact with: subclasses supply the prompt text and the
 * interaction, and may override IsAvailable, which otherwise allows every player. Highlighting
 * tints the renderers toward white and restores the colors captured on first use. FlashHighlight
 * wraps this in a timed coroutine, and OnDisable clears the tint when a flash is still pending.
 */
using System.Collections;
using UnityEngine;

namespace CapybaraServicePrototype
{
    public abstract class CSInteractable : MonoBehaviour
    {
        /// <summary>
        /// When left empty, this is filled with all child renderers on the first highlight.
        /// </summary>
        public Renderer[] highlightRenderers;
        /// <summary>
        /// Parallel to highlightRenderers by index and captured only once, so later tints never
        /// overwrite the stored originals.
        /// </summary>
        private Color[] originalColors;
        private bool cached;
        private Coroutine flashRoutine;

        public abstract string GetPrompt(CSPlayerController player);
        public abstract void Interact(CSPlayerController player);

        public virtual bool IsAvailable(CSPlayerController player)
        {
            return true;
        }

        public virtual void FlashHighlight(float seconds = 1.15f)
        {
            // A coroutine cannot start on an inactive object, so the highlight is switched on with
            // no timed removal.
            if (!gameObject.activeInHierarchy)
            {
                SetHighlighted(true);
                return;
            }
            // Stopping the earlier flash keeps its pending un-highlight from cutting the new one
            // short.
            if (flashRoutine != null) StopCoroutine(flashRoutine);
            flashRoutine = StartCoroutine(FlashHighlightRoutine(seconds));
        }

        private IEnumerator FlashHighlightRoutine(float seconds)
        {
            SetHighlighted(true);
            yield return new WaitForSeconds(seconds);
            SetHighlighted(false);
            // A null routine tells OnDisable that no tint is left to remove.
            flashRoutine = null;
        }

        void OnDisable()
        {
            // Deactivation stops the flash before it takes the tint off, so the tint goes here.
            if (flashRoutine == null) return;
            flashRoutine = null;
            SetHighlighted(false);
        }

        public virtual void SetHighlighted(bool value)
        {
            // Caching runs first, so the colors it captures are the untinted ones.
            CacheColors();
            if (highlightRenderers == null) return;
            for (int i = 0; i < highlightRenderers.Length; i++)
            {
                Renderer r = highlightRenderers[i];
                if (r == null || r.material == null) continue;
                // Mixing 35% toward white turns red (1, 0, 0) into (1, 0.35, 0.35).
                if (value) r.material.color = Color.Lerp(originalColors[i], Color.white, 0.35f);
                else r.material.color = originalColors[i];
            }
        }

        private void CacheColors()
        {
            if (cached) return;
            cached = true;
            // An unset or empty array (a scene's serialized array is empty, not null) falls back
            // to all child renderers.
            if (highlightRenderers == null || highlightRenderers.Length == 0) highlightRenderers = GetComponentsInChildren<Renderer>();
            // Null entries are stored as white, which keeps the indexes aligned with the
            // renderers.
            originalColors = new Color[highlightRenderers.Length];
            for (int i = 0; i < highlightRenderers.Length; i++)
                originalColors[i] = highlightRenderers[i] != null && highlightRenderers[i].material != null ? highlightRenderers[i].material.color : Color.white;
        }
    }
}

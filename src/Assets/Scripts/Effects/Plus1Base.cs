/*
 * Floating "+1" text effect. Awake grabs the TextMesh. Start turns the text for a rotated network
 * view, moves it under the shared effects container and runs two coroutines side by side: one
 * drifts it along world Y and one fades its alpha. A timed Destroy after destroyTime seconds ends
 * the object and both loops.
 */
using System.Collections;
using UnityEngine;
using ZenleRix;

namespace Assets.Scripts.Effects
{
    public class Plus1Base : MonoBehaviour
    {
        public float destroyTime;
        public TextMesh textMesh;

        void Awake()
        {
            textMesh = GetComponent<TextMesh>();
        }

        void Start()
        {
            if (Singleton<NetworkGame>.instance != null && NetworkGame.IsRotated)
            {
                transform.Rotate(0.0f, 0.0f, 180.0f);
                // The text is turned 180 degrees, so its drift is negated to keep it moving up on
                // the rotated view, e.g. 0.5 becomes -0.5.
                moveUpVelocity = -moveUpVelocity;
            }
            transform.SetParent(GraphicEffectsContainer.instance.transform);
            StartCoroutine(MoveUpAnimation());
            StartCoroutine(FadeOutAnimation());
            GameObject.Destroy(gameObject, destroyTime);
        }

        private float fadeVelocity = 2;
        private float moveUpVelocity = 0.5f;

        IEnumerator MoveUpAnimation()
        {
            while (true)
            {
                Vector2 newPosition = transform.position;
                newPosition.y += Time.deltaTime * moveUpVelocity;
                transform.position = newPosition;
                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator FadeOutAnimation()
        {
            Color targetColor = textMesh.color;
            targetColor.a = 0;

            while (textMesh.color != targetColor)
            {
                // Each frame closes a share of the remaining alpha gap of deltaTime times 2, about
                // 3% at 60 fps, so the fade slows as it nears zero.
                textMesh.color = Color.Lerp(textMesh.color, targetColor, Time.deltaTime * fadeVelocity);
                yield return new WaitForEndOfFrame();
            }
        }
    }
}

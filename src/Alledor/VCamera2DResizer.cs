/*
 * Keeps a Cinemachine virtual camera's orthographic size matched to a target aspect ratio, in the
 * editor as well as in play mode. OnScreenSizeChanged first resets the lens to
 * targetOrthographicSize. When the screen ratio differs from the target, it passes both ratios to
 * LargestResize for a wider screen or NarrowResize for a taller one, and each changes the size
 * only in Zoom mode. Awake and OnValidate call it directly, while Update calls it again when
 * screenSize is stale, while inAnimation is set, or after SetOrtographicSize raises the flag that
 * OnScreenSizeChanged clears.
 */
using Cinemachine;
using UnityEngine;

namespace Alledor
{
    [ExecuteInEditMode]
    public class VCamera2DResizer : MonoBehaviour
    {
        public enum ResizeMode
        {
            None,
            Zoom,
        }

        [SerializeField]
        private ResizeMode largestResizeMode;

        [SerializeField]
        private ResizeMode narrowResizeMode;

        [SerializeField]
        private float targetOrthographicSize = 5f;

        [SerializeField]
        private Vector2 targetAspectRatio = new Vector2(16, 9);

        [SerializeField]
        private bool inAnimation;

        [SerializeField]
        private CinemachineVirtualCamera camera;

        private Vector2Int screenSize { get; set; }

        private int ScreenWidth
        {
            get
            {
                return Screen.width;
            }
        }
        
        private int ScreenHeight
        {
            get
            {
                return Screen.height;
            }
        }

        /// <summary>
        /// Set by SetOrtographicSize so the next Update reapplies the new target, and cleared at
        /// the start of every OnScreenSizeChanged call.
        /// </summary>
        private bool ortographicSizeChanged;

        private void Awake()
        {
            OnScreenSizeChanged();
        }

        private void OnScreenSizeChanged()
        {
            ortographicSizeChanged = false;
            // A zero height would divide by zero, so the lens is left as it is and screenSize is
            // not recorded, which makes Update try again next frame.
            if (Screen.height == 0)
            {
                return;
            }

            var currentRatio = (float)Screen.width / Screen.height;
            var targetRatio = targetAspectRatio.x / targetAspectRatio.y;
            // Resetting first means a None mode or a matching ratio leaves the lens at exactly the
            // target size.
            DefaultSize();
            if (Mathf.Approximately(currentRatio, targetRatio))
            {
                return;
            }

            if (currentRatio > targetRatio)
            {
                LargestResize(currentRatio, targetRatio);
            }
            else
            {
                NarrowResize(currentRatio, targetRatio);
            }
           
            screenSize = new Vector2Int(ScreenWidth, ScreenHeight);
        }
        private void NarrowResize(float currentRatio, float targetRatio)
        {
            // Scale is below 1 here, so dividing enlarges the size: at 4:3 against 16:9, scale =
            // 1.333 / 1.778 = 0.75 and a size of 5 becomes about 6.67, which keeps the visible
            // width at the target's 17.78 units.
            var scale = currentRatio / targetRatio;
            switch (narrowResizeMode)
            {
                case ResizeMode.Zoom:
                    camera.m_Lens.OrthographicSize = targetOrthographicSize / scale;
                    break;
            }
        }

        private void LargestResize(float currentRatio, float targetRatio)
        {
            // Scale is below 1 here, so the size shrinks: at 21:9 (2.333) against 16:9, scale ≈
            // 0.762 and a size of 5 becomes about 3.81, which keeps the visible width at 17.78
            // units.
            var scale = targetRatio / currentRatio;
            switch (largestResizeMode)
            {
                case ResizeMode.Zoom:
                    camera.m_Lens.OrthographicSize = targetOrthographicSize * scale;
                    break;

            }
        }

        public void SetOrtographicSize(float ortographicSize)
        {
            targetOrthographicSize = ortographicSize;
            ortographicSizeChanged = true;
        }

        public float GetOrtographicSize()
        {
            return targetOrthographicSize;
        }

        private void DefaultSize()
        {
            camera.m_Lens.OrthographicSize = targetOrthographicSize;
        }

        /// <summary>
        /// The camera is taken from the same GameObject, and its current lens size becomes the
        /// target.
        /// </summary>
        private void Reset()
        {
            if (camera == null)
            {
                camera = GetComponent<CinemachineVirtualCamera>();
                targetOrthographicSize = camera.m_Lens.OrthographicSize;
            }
        }

        private void OnValidate()
        {
            OnScreenSizeChanged();
        }

        /// <summary>
        /// Puts back the unscaled target size so the lens is not left zoomed once this component is
        /// gone.
        /// </summary>
        private void OnDestroy()
        {
            if (camera != null)
            {
                camera.m_Lens.OrthographicSize = targetOrthographicSize;
            }
        }

        private void Update()
        {
            if (screenSize.x != ScreenWidth || 
                screenSize.y != ScreenHeight || 
                inAnimation || 
                ortographicSizeChanged)
            {
                OnScreenSizeChanged();
            }
        }
    }
}

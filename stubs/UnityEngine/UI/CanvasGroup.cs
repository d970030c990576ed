// Stand-in for UnityEngine's CanvasGroup (plain, headless): holds alpha; nothing is drawn and no
// input is filtered by it.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp(value, 0f, 1f); }
    }
}

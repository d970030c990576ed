// Stand-in for UnityEngine's CanvasGroup (plain, headless): holds alpha, interactable and
// blocksRaycasts; nothing is drawn and no input is filtered by it.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp(value, 0f, 1f); }
        private bool m_Interactable = true;
        private bool m_BlocksRaycasts = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}

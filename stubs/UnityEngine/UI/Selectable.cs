// Stand-in for Unity's UnityEngine.UI.Selectable and ColorBlock: the interactable state (its own and its CanvasGroups'), its target graphic, and selection on press.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_NormalColor;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private ColorBlock m_Colors = new ColorBlock { normalColor = Color.white };

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.Allow(transform, g => g.interactable); }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Unity also acts only on the left button and skips selection when navigation is None;
            // no colour transition is applied here.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}

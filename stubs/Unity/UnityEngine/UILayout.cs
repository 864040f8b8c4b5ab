// Stand-in for uGUI's layout pieces the project calls: GridLayoutGroup (keeps its cell size and
// spacing) and LayoutUtility (no layout engine: an element's preferred size is its current size).
namespace UnityEngine.UI
{
    public class GridLayoutGroup : EventSystems.UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f), m_Spacing;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect) => rect.rect.width;
        public static float GetPreferredHeight(RectTransform rect) => rect.rect.height;
    }
}

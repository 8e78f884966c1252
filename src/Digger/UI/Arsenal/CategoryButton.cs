namespace Digger.UI.Arsenal
{
    using UnityEngine;

    /// <summary>
    /// Кнопка категории.
    /// </summary>
    public class CategoryButton : MonoBehaviour
    {
        /// <summary>
        /// Set per button in the inspector; this value becomes the catalog tag queried by the
        /// arsenal.
        /// </summary>
        [SerializeField]
        private string m_CategoryName;
        /// <summary>
        /// Арсенал.
        /// </summary>
        private ArsenalWindow arsenalWindow;

        /// <summary>
        /// Старт.
        /// </summary>
        private void Start()
        {
            // Found in Start, so a click before Start has run would hit a null reference.
            arsenalWindow = FindObjectOfType<ArsenalWindow>();
        }

        /// <summary>
        /// При клике.
        /// </summary>
        public void OnClick()
        {
            // Set notifies listeners, which refills the grid; clicking the current category may
            // not refill if Set skips equal values.
            arsenalWindow.EventWeaponCategory.Set(m_CategoryName);
        }
    }
}

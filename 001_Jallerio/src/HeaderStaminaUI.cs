/*
 * Shows stamina as two icon grids. The first value children of the active grid are shown, and the
 * inactive grid shows the complementary children.
 */
using System.Linq;
using UnityEngine;


public class HeaderStaminaUI : MonoBehaviour
{
    public Transform activeIconGrid;
    public Transform inactiveIconGrid;


    public void SetStamina(int value)
    {
        // Enumerating a Transform yields its direct children in hierarchy order. With five icons
        // per grid and a value of 3, active icons 0 to 2 and inactive icons 3 and 4 are visible.
        var actives = this.activeIconGrid.Cast<Transform>().ToArray();

        for (var i = 0; i < actives.Length; ++i)
        {
            if (i < value)
            {
                actives[i].gameObject.SetActive(true);
            }
            else
            {
                actives[i].gameObject.SetActive(false);
            }
        }

        var inactives = this.inactiveIconGrid.Cast<Transform>().ToArray();

        for (var i = 0; i < inactives.Length; ++i)
        {
            if (i < value)
            {
                inactives[i].gameObject.SetActive(false);
            }
            else
            {
                inactives[i].gameObject.SetActive(true);
            }
        }
    }
}

using UnityEngine;

/** This is used for the window that is shown by the main menu
 */
public interface IMainMenuWindow
{
    /// <summary>
    /// Windows shown from the main menu expose only show and hide.
    /// </summary>
    void Show();

    void Hide();
}

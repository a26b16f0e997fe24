/*
 * Runs a single victory window with one cursor menu entry, which loads the MainMenu scene. Awake
 * makes the RectTransform fill its parent, builds the menu and hides the window. The static Show
 * and Hide calls forward to the instance, and Show also turns off OvermapControls.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Victory : MonoBehaviour {
    
    private static Window_Victory instance;
 
    private CursorMenu cursorMenu;

    private void Awake () {
            instance = this;
            GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;

            cursorMenu = new CursorMenu();

            // Adds a single action at index 0 with -1 in the other four integer slots. Its two
            // callbacks turn the Background under TheEndBtn off and on, and Click_TheEnd runs when
            // it is pressed.
            cursorMenu.AddCursorAction(0, -1, -1, -1, -1, SetBackgroundVisibility("TheEndBtn", false), SetBackgroundVisibility("TheEndBtn", true), Click_TheEnd);
            cursorMenu.SetupDirections();
            cursorMenu.SelectFirstAction();

            Hide_Instance();
    }

    /// <summary>
    /// Returns a closure instead of acting now, so the child lookup runs each time the menu invokes
    /// it.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility){
        return new MyUtils.DelVoid(()=>{
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        });
    }


    private void Click_TheEnd(){
        Loader.Load("MainMenu");
    }

    /// <summary>
    /// The menu only receives input while the window is active, because Update stops when the
    /// GameObject is inactive.
    /// </summary>
    private void Update() {
        cursorMenu.Update();
    }

    private void Show_Instance()
    {
        gameObject.SetActive(true);
        OvermapControls.isEnabled = false;
    }

    public static void Hide ()
    {
    	instance.Hide_Instance();
    }
    private void Hide_Instance ()
    {
        gameObject.SetActive(false);
    }


    public static void Show ()
    {
    	instance.Show_Instance();
    }

    public static bool IsVisible_Static ()
    {
        return instance.IsVisible();
    }

    private bool IsVisible ()
    {
       return gameObject.activeSelf;
    }
}

/*
 * Treats the Escape key as a back button. Menus push close actions onto a stack, and each Escape
 * press pops and runs the newest one. When the stack is empty, the application quits. The last
 * instance to run Awake becomes the static instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuExit : MonoBehaviour {
    private Stack<Action> menuBackActions = new Stack<Action>();

    static MenuExit kInstance;

    public static MenuExit Instance { get { return kInstance; } }

    private void Awake() {
        kInstance = this;
    }

    public void RegisterMenuAction(Action closeAction) {
        // Contains compares delegates by target and method, so the same method on the same target
        // is pushed only once while it is still on the stack.
        if (!menuBackActions.Contains(closeAction)) {
            menuBackActions.Push(closeAction);
        }
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (menuBackActions.Count > 0) {
                menuBackActions.Pop().Invoke();
            } else {
                Application.Quit();
            }
        }
    }
}

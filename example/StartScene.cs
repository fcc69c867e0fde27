// The "Start" scene as Unity held it: the online handler and the start canvas (sign in, start).
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example;

public static class StartScene
{
    public static void Build()
    {
        Add<OnlineHandler>(Go("OnlineHandler"));
        var canvas = Go("StartCanvas");
        var manager = Add<GameStartManager>(canvas);
        var loader = Add<SceneLoader>(canvas);
        var signIn = Button("SignIn", canvas, manager, "SignIn");
        Text("Text", signIn, "Sign in");
        var start = Button("Start", canvas, loader, "LoadScene", "Game");
        var startText = Text("Text", start, "Start");
        Set(manager, "m_StartButton", start.GetComponent<Button>());
        Set(manager, "m_StartText", startText);
        Set(manager, "m_SigninButton", signIn);
    }
}

/*
 * Stand-in for the mobile native popup plugin (the device's dialog): it prints the title, message
 * and action names, reads the chosen name from standard input and runs that action.
 */
using System;
using System.Collections.Generic;

public class MNPopup
{
    public delegate void MNPopupAction();

    string title, message;

    Dictionary<string, MNPopupAction> actions = new Dictionary<string, MNPopupAction>();

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string name, MNPopupAction action)
    {
        actions[name] = action;
    }

    public void Show()
    {
        Console.WriteLine($"[dialog] {title}: {message} [{string.Join(" | ", actions.Keys)}]");
        string choice = Console.ReadLine()?.Trim();
        if (choice != null && actions.TryGetValue(choice, out MNPopupAction action))
        {
            Console.WriteLine("[dialog] chose " + choice);
            action();
        }
    }
}

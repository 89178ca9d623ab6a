/*
 * Bundles a console command's description, help text and handler, a function from an argument
 * string to a reply string.
 */
using UnityEngine;
using System;

public class GConsoleCommand{
    public string helpText; 
    public Func<string,string> method;
    public string description;

    public GConsoleCommand(string description, Func<string, string> method, string helpText)
    {
        this.description = description;
        this.method = method;
        this.helpText = helpText;
    }   
}

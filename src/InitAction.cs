/*
 * Integer codes 0 to 2 naming the level data, invite and runtime initialization actions.
 */
using UnityEngine;
using System.Text; //StringBuilder
using System.Runtime.InteropServices; // DLLimport			

public class InitAction
{
    public const int INIT_ACTION_LEVELDATA = 0;
    public const int INIT_ACTION_INVITE = 1;
    public const int INIT_ACTION_RUNTIME = 2;
}

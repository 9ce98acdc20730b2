/*
 * Named message with two untyped key-value dictionaries as its payloads.
 */
using System;
using System.Collections.Generic;

public class GameMessage
{
    public String Msg;
    public Dictionary<string , object> Data;
    public Dictionary<string , object> XtraData;
}

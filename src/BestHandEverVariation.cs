/*
 * Plain data holder with two unsigned integers and two unparsed LitJson values.
 */
using UnityEngine;
using LitJson;

public class BestHandEverVariation {
	public uint hw;
	public uint hp;
	public JsonData bpw;
	public JsonData bhe;
}

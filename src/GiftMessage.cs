/*
 * Gift send record: id, sender, recipient array, integer free, price and tryit flag.
 */
using UnityEngine;

public class GiftMessage {

	public string id;
	public string from;
	public string[] to;
	public int free;
	public double price;
    public bool tryit;
}

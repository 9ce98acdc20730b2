/*
 * Describes one gift item and builds it from LitJson data whose keys match the public field names.
 */
using UnityEngine;
using LitJson;

public class GiftData  
{
	public string id;
	public string name;
	public string type;
	public string atlas;
	public string picture;
	public double price;
	public string to;
	public int free_count;
	public ulong free_interval;
	public string url;
	public int price_override;
	public bool try_it;

	public static GiftData ToObject(JsonData data)
	{
        // Serializes the JsonData back to text and maps it by field name, so keys with no matching
        // field are not carried over.
        GiftData gdata = JsonMapper.ToObject <GiftData> (data.ToJson() );
		return gdata;
	}
}

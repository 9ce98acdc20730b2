/*
 * Observer contract: receivers subscribe per GameEvent and Notify delivers JSON payloads.
 */
using LitJson;

public interface IBroadCaster
{
	void AddObserver (GameEvent evnt, IReceiver obs);
	void RemoveObserver(GameEvent evnt, IReceiver obs);
	void Notify(GameEvent evnt, JsonData data);
};

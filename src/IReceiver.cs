/*
 * Observer side: OnNotify receives broadcasts, AddObservers subscribes, IDisposable releases.
 */
using System;
using LitJson;

public interface IReceiver : IDisposable {
	void OnNotify(GameEvent evnt, JsonData data);
	void AddObservers();
};

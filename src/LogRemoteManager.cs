/*
 * Buffers log strings in a lock-guarded queue and posts them in fixed-size batches to the REST
 * endpoint "logremote", as a JSON array together with the current user's uid. QueueMessage decides
 * what to keep from the Inited and LogRemote flags. ProcessMessage, meant to be called repeatedly,
 * takes a batch out under the lock and builds and sends the request outside it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;


public class LogRemoteManager
{
    private static LogRemoteManager instance = null;

    private bool logRemote = false;

    private bool inited = false;
	
	private Queue<string> logQueue = new Queue<string>();

    private object queueLock = new object();

	private int batchCnt = 5;

    public bool Inited
	{
        get{return inited;}
        set{inited = value;}
    }
	public bool LogRemote{
		get{return logRemote;}
		set{logRemote = value;}
	}
	
	public int BatchCnt{
		get{return batchCnt;}
		set{batchCnt = value;}
	}



    public static LogRemoteManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LogRemoteManager();
            }
               
            return instance;
        }
    }

	
	public void QueueMessage(string message)
	{
        lock (queueLock) {
        // Before init, every message is kept whatever LogRemote is. Once inited with LogRemote
        // off, each call empties the whole queue, including anything buffered before init.
        if(logRemote || !inited) {	
		    logQueue.Enqueue(message);
        }

        if(!logRemote && inited) {
            logQueue.Clear();
        }
        }
	}


    public void ProcessMessage()
    {
        List<string> logMsgs = new List<string>();
        lock (queueLock)
        {
            // A batch is taken only when the queue holds more than batchCnt. With batchCnt 5, a
            // queue of 5 sends nothing, while a queue of 7 sends 5 and keeps 2. A batchCnt of 0 or
            // less dequeues nothing.
            if (logQueue.Count > this.batchCnt)
            {
                int l = this.batchCnt;
                while (l-- > 0)
                {
                    logMsgs.Add(logQueue.Dequeue());
                }
            }
            else
            {
                return;
            }
        
        }

        // The list is empty when batchCnt is 0 or less, so no request is built in that case.
        if(logMsgs.Count > 0)
        {
            string msgJson = JsonMapper.ToJson(logMsgs);

		    string baseEP = Globals.GetRestEndPoint ();
		    string method = "logremote";

            SortedDictionary<string, string> sortedDic = new SortedDictionary<string, string> ();
		    sortedDic.Add ("uid", GameManager.Instance.GetUser().uid);
            sortedDic.Add("msg", msgJson);
		    WWWForm postData = GameManager.Instance.BuildPostRequest (sortedDic);
		    CommonBehavior.Instance.SimpleDoPost (baseEP + method, postData);
        }
    }
}

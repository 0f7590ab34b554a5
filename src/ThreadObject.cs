/*
 * Runs the AsyncCall handlers on a new thread, while the main thread polls for completion. Run
 * sets IsDone under a lock after the handlers return. After that, every call to Update calls
 * OnFinished and returns true.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
 
public class ThreadObject {
    public delegate void AsyncDelegate();
 
	private bool _done = false;
	public event AsyncDelegate AsyncCall;
	public bool IsDone{
		get{
			bool tmp;
			lock(this){
				tmp = _done;
			}
			return tmp;
		}
		set{
			lock(this){
				_done = value;
			}
		}
	}
 
    private Thread thread; 
 
    public virtual void Start()
    {
        thread = new Thread(Run);
        thread.Start();
    }
	
	public virtual void Abort(){
		if (thread != null){
			thread.Abort();
		}
	}
 
	/// <summary>
	/// Runs on the thread that calls Update, not on the worker thread.
	/// </summary>
	protected virtual void OnFinished() {}
 
	public virtual bool Update() 
	{
		if (IsDone){
			OnFinished();
			return true;
		}
		return false;
	}
 
	IEnumerator WaitFor(){
		while (!Update()){
			yield return null;
		}
	}

    private void Run() 
	{
        if (AsyncCall != null){
            AsyncCall();
        }
        IsDone = true;
    }
}

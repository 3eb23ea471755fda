/*
 * Gives one Release entry point: an IReleasable gets Release called, and then a MonoBehaviour's
 * whole GameObject, another Component alone, or a GameObject is destroyed, so one object can get
 * both.
 */
using UnityEngine;

// リリースするメソッドを共通化するためのクラス。
public class ObjectReleaser {
	public interface IReleasable{
		void Release();
	}
	
	public static void Release(System.Object obj){
		if(obj is IReleasable){
			var releasable = (IReleasable)obj;
			if(releasable != null){
				releasable.Release ();
			}
		}
		
		if(obj is MonoBehaviour){
			var monobeh = (MonoBehaviour)obj;
			// Unity's bool conversion is false for destroyed objects, so these are skipped.
			if(monobeh.gameObject){
				GameObject.Destroy(monobeh.gameObject);
			}
		}
		else if(obj is Component){
			var component = (Component)obj;
			if(component){
				GameObject.Destroy(component);
			}
		}
		else if(obj is GameObject){
			var go = (GameObject)obj;
			if(go){
				GameObject.Destroy (go);
			}
		}
	}
}

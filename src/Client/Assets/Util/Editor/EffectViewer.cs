/*
 * Lists effect prefabs from the Effect folder and spawns the selected one through an
 * EffectManager, which Awake finds or creates and parents under gameManager. Files are grouped
 * into blocks of a thousand by the number in the eight characters starting at index 3 of their
 * names. A second mode scans every effect over several frames and lists only those whose first
 * particle system loops. Selecting an entry in the GUI or pressing Return destroys the previous
 * effect and creates the new one, and the arrow keys move the selection.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class EffectViewer : MonoBehaviour
{
	public GameObject gameManager;
	public GUISkin guiSkin;
	
	GameObject effectManagerObj;
	GameObject effectObj;
	EffectManager effectManager;
	
	Vector2 rangeScrollPosition;
	int selectedRange = 0;
	Vector2 scrollPosition;
	int selectedEffect = 0;
	int prevSelectEffect = -1;
	bool loopMode = false;
	bool searching = false;
	int effectCount = 0;
	int searchedCount = 0;
	
	class EffectGroup
	{
		/// <summary>
		/// The label spans the numeric parts of the first and last files in the group.
		/// </summary>
		public string name
		{
			get
			{
				if (effects.Count > 0)
				{
					return effects[0].Substring(3, 8) + " - " + effects[effects.Count - 1].Substring(3, 8);
				}
				return string.Empty;
			}
		}
		public int begin;
		public int end;
		public List<string> effects = new List<string>();
	}
	List<EffectGroup> groups = new List<EffectGroup>();
	List<string> groupNames = new List<string>();
	public List<string> loopEffects = new List<string>();
	
	void Awake()
	{
		this.effectManagerObj = GameObject.Find("EffectManager");
		
		if (this.effectManagerObj == null)
		{
			this.effectManagerObj = new GameObject("EffectManager");
		}
		
		this.effectManager = this.effectManagerObj.GetComponent<EffectManager>();
		
		if( this.effectManager == null )
		{
			this.effectManager = this.effectManagerObj.AddComponent<EffectManager>();
		}
		
		// gameManager must be assigned beforehand, since it is dereferenced here.
		this.effectManager.transform.parent = this.gameManager.transform;
		this.SearchAllEffect();
	}
	
	void SearchAllEffect()
	{
		this.groups.Clear();
		this.groupNames.Clear();
		string path = Application.dataPath + "/App/ExternalResources/Effect";
		string[] patterns = Directory.GetFiles(path, "*.prefab", SearchOption.TopDirectoryOnly);
		EffectGroup group = new EffectGroup() { begin = 0 };
		// border is the last number of the current thousand block. It starts at 999, so every
		// number up to 999 shares the first group.
		int border = 999;
		for (int i = 0; i < patterns.Length; i++)
		{
			string file = patterns[i];
			file = file.Replace(@"\", "/");
			file = file.Replace(path + "/", string.Empty);
			file = file.Replace(".prefab", string.Empty);
	        string name = file.Substring(3, 8);
			int num = 0;
			if (!int.TryParse(name, out num))
			{
				continue;
			}
			// A number past the border closes the current group and opens a new one, so 1234 sets
			// border to 1999. The grouping relies on the files arriving in ascending number order.
			if (num > border)
			{
				group.end = i - 1;
				// An empty group is dropped instead of stored, for example the initial group when
				// the first number is already above 999.
				if (group.effects.Count > 0)
				{
					this.groups.Add(group);
				}
				group = new EffectGroup() { begin = i };
				border = (num / 1000) * 1000 + 999;
			}
			group.effects.Add(file);
	    }
		if (group.effects.Count > 0)
		{
			group.end = group.effects.Count;
			this.groups.Add(group);
		}
		foreach (var item in this.groups)
		{
			this.groupNames.Add(item.name);
		}
	}
	
	void SearchLoopEffect()
	{
        this.StartCoroutine(this._SearchLoopEffect());
	}

    IEnumerator _SearchLoopEffect()
    {
        this.searching = true;
        this.loopEffects.Clear();
        this.effectCount = 0;
        this.searchedCount = 0;
		foreach (var group in this.groups)
		{
			this.effectCount += group.effects.Count;
		}
		foreach (var group in this.groups)
		{
			foreach (var effect in group.effects)
			{
		        string name = effect.Substring(3, 8);
		        string path = AssetModel.Effect.GetAssetPath(int.Parse(name));
		        GameObject obj = Singleton<ResourceManager>.I.Load(path) as GameObject;
		        if (obj != null)
		        {
		            ParticleSystem[] ps = obj.GetComponentsInChildren<ParticleSystem>(true);
		            // Only the first particle system found, inactive ones included, decides
		            // whether the effect counts as looping.
		            if(ps != null && ps.Length > 0 && ps[0].loop)
		            {
		                this.loopEffects.Add(effect);
		            }
		        }
				this.searchedCount++;
				// Yields a frame every 100 effects so the GUI can show progress. For example, 250
				// effects are spread over three frames.
				if (this.searchedCount % 100 == 0)
				{
					yield return null;
				}
			}
		}
		this.searching = false;
    }
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			if (0 < this.selectedEffect)
			{
				this.selectedEffect--;
			}
		}
		else if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			// The upper bound comes from whichever list the current mode shows.
			int count = this.loopMode ? this.loopEffects.Count : this.groups[this.selectedRange].effects.Count;
			if (count - 1 > this.selectedEffect)
			{
				this.selectedEffect++;
			}
		}
		else if (Input.GetKeyDown(KeyCode.Return))
		{
			this.LoadEffect();
		}
	}

	void OnGUI()
	{
		GUI.skin = this.guiSkin;
		GUILayout.BeginVertical();
		if (this.searching)
		{
			string text = "Searching...   " + this.searchedCount.ToString() + " / " + this.effectCount;
			GUILayout.Box(text);
		}
		else
		{
		    if (!this.loopMode)
		    {
		        this.rangeScrollPosition = GUILayout.BeginScrollView(this.rangeScrollPosition, GUILayout.Width(200), GUILayout.Height(100));
		        int prevRange = this.selectedRange;
		        // Changing group resets the selection and scroll, and setting prevSelectEffect to
		        // -1 forces the reload below.
		        this.selectedRange = GUILayout.SelectionGrid(this.selectedRange, this.groupNames.ToArray(), 1);
		        if (prevRange != this.selectedRange)
		        {
		            this.selectedEffect = 0;
		            this.prevSelectEffect = -1;
		            this.scrollPosition = Vector2.zero;
		        }
		        GUILayout.EndScrollView();
		        GUILayout.Space(20);
		    }

		    this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, GUILayout.Width(200));
		    string[] names = this.loopMode == false ? this.groups[this.selectedRange].effects.ToArray() : this.loopEffects.ToArray();
		    this.selectedEffect = GUILayout.SelectionGrid(this.selectedEffect, names, 1);
		    // Reloads only when the selection changed, so the same effect is not recreated on
		    // every GUI event.
		    if (this.prevSelectEffect != this.selectedEffect)
		    {
		        this.LoadEffect();
		        this.prevSelectEffect = this.selectedEffect;
		    }
		    GUILayout.EndScrollView();
		}
		
	    GUI.skin = null;
		GUILayout.EndVertical();
		
		this.ControlButtonZone();
	}
	void ControlButtonZone()
	{
		if (GUILayout.Button("Search All Effect"))
		{
			this.SearchAllEffect();
			this.loopMode = false;
			this.prevSelectEffect = -1;
			this.selectedEffect = 0;
			this.scrollPosition = Vector2.zero;
		}
		if (GUILayout.Button("Search Loop Effect"))
		{
		    this.SearchLoopEffect();
			this.loopMode = true;
			this.prevSelectEffect = -1;
			this.selectedEffect = 0;
			this.scrollPosition = Vector2.zero;
		}
	}
	void LoadEffect()
	{
	    GameObject.Destroy(this.effectObj);
		List<string> effects = this.loopMode ? this.loopEffects : this.groups[this.selectedRange].effects;
		// An out-of-range selection, such as index 0 of an empty loop list, leaves nothing shown
		// once the old effect is destroyed.
		if (this.selectedEffect < 0 || this.selectedEffect >= effects.Count)
		{
			return;
		}
		string name = effects[this.selectedEffect].Substring(3, 8);
	    this.effectObj = this.effectManager.Create(int.Parse(name)).gameObject;
	}
}

/*
 * Static helpers shared across the game: creating managers under a parent, reparenting objects
 * under the current scene's root, and switching scenes behind a black fade. Null-tolerant wrappers
 * handle destroying, activating, scaling, retexting and re-spriting objects. Also formats integers
 * with thousands separators, picks weighted random indices, shuffles arrays in place, maps month
 * names to zero-based indices and logs summary statistics. Most helpers return silently on a null
 * argument or missing scene singleton rather than throwing.
 */
using UnityEngine;
using PRIRORA;
using PRIRORA.UI;

public static class UtilityLib
{
	// Manager
	public static T CreateManager<T>(Manager parent, params System.Object[] param) where T : Manager, new()
	{
		if (parent == null) return null;

		T man = new T ();
		man.Initialize (param);
		man.SetParent (parent);

		return man;
	}

	// Scene
	public static void SetParentToCurrentScene(GameObject obj)
	{
		if (obj == null) return;

		SetParentToCurrentScene (obj.transform);
	}

	/// <summary>
	/// Does nothing when there is no scene manager, current scene or scene root, so the transform
	/// keeps its current parent.
	/// </summary>
	public static void SetParentToCurrentScene(Transform trans)
	{
		if (SceneManager.Instance == null) return;

		Scene scene = SceneManager.Instance.CurrentScene;
		if (scene == null || scene.Root == null) return;

		trans.parent = scene.Root.transform;
	}

	/// <summary>
	/// Input to the current scene's UI is switched off first, and the scene is replaced only inside
	/// the callback handed to the black fade-in transition.
	/// </summary>
	public static void ReplaceCurrentSceneTransition<T>(TransitionAnimationManager.TransitionTypes type) where T : Scene, new()	
	{
		if (SceneManager.Instance == null || SceneManager.Instance.CurrentScene == null) return;

		SceneManager.Instance.CurrentScene.UIManager.IsActive = false;

		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
		                                           () => { 
			SceneManager.Instance.ReplaceCurrentScene<T>();
		});
	}

	/// <summary>
	/// Same flow as the replace variant, but in the fade-in callback the new scene is added as a
	/// child of the current one.
	/// </summary>
	public static void SetCurrentSceneChildWithTransition<T>(TransitionAnimationManager.TransitionTypes type) where T : Scene, new()	
	{
		if (SceneManager.Instance == null || SceneManager.Instance.CurrentScene == null) return;

		SceneManager.Instance.CurrentScene.UIManager.IsActive = false;

		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
		                                           () => { 
			SceneManager.Instance.SetCurrentSceneChild<T>();
		});
	}

	// Null Checks

	public static bool CheckIfOneIsNull(params System.Object[] param)
	{
		// Returns true at the first null element; a null array, including a call passing a lone
		// null literal, yields false.
		if(param != null)
		{
			foreach(System.Object obj in param)
			{
				if(obj == null)
				{
					return true;
				}
			}
		}

		return false;
	}

	// GameObj Functions
	public static void SafeDestroy(GameObject gameObj)
	{
		if (gameObj != null) UnityEngine.Object.Destroy (gameObj);
	}

	public static void SafeSetActive(GameObject gameObj, bool isActive)
	{
		if (gameObj != null) gameObj.SetActive (isActive);
	}

	public static void SafeSetActive(this Transform gameObj, bool isActive)
	{
		if (gameObj != null) SafeSetActive(gameObj.gameObject, isActive);
	}

	public static void SetLossyScale(GameObject gObj, Vector3 newScale)
	{
		if (gObj != null) SetLossyScale(gObj.transform, newScale);
	}

	/// <summary>
	/// Turns a wanted world scale into local scale by dividing each axis by the parent's lossy
	/// scale; parent (2, 2, 2) and wanted (1, 1, 1) give local (0.5, 0.5, 0.5).
	/// </summary>
	public static void SetLossyScale(this Transform trans, Vector3 newScale)
	{
		if (trans == null) return;

		if (trans.parent == null) trans.localScale = newScale;
		else trans.localScale = new Vector3((float)newScale.x / trans.parent.lossyScale.x,(float)newScale.y / trans.parent.lossyScale.y, (float)newScale.z / trans.parent.lossyScale.z);
	}

	// Renderers

	public static void ChangeSortingLayer(Transform rendererTransform, string sortingLayerName, int sortingOrder)
	{
		if(rendererTransform == null)
		{
			Debug.LogWarning("Transform is null");
			return;
		}

		// Only a Renderer on this transform itself is changed, not on its children.
		Renderer rend = rendererTransform.GetComponent<Renderer>();

		if(rend != null)
		{			
			rend.sortingLayerName = sortingLayerName;
			rend.sortingOrder = sortingOrder;
		}

		// A TextMesh on the same transform also gets its material's shader replaced by one loaded
		// from the Resources path Test/MaskedText.
		TextMesh textMesh = rendererTransform.GetComponent<TextMesh>();
		if(textMesh != null)
		{
			MeshRenderer mRend = rendererTransform.GetComponent<MeshRenderer>();
			mRend.material.shader = Resources.Load<Shader>("Test/MaskedText");
		}
	}

	public static void ChangeText(UIText textRoot, string newText)
	{
		if(textRoot == null) return;

		textRoot.text = newText;
	}

	public static void ChangeText(Transform textRoot, string newText)
	{
		if(textRoot == null) return;
		ChangeText(textRoot.GetComponent<TextMesh>(), newText);
	}

	public static void ChangeText(TextMesh tMesh, string newText)
	{
		if(tMesh != null)
		{
			tMesh.text = newText;
		}
	}

	public static void ChangeAllText(Transform textRoot, string newText)
	{
		if(textRoot == null) return;

		// Passing true includes inactive children, and the root's own TextMesh is found too, so
		// every text under the root receives the same string.
		TextMesh[] tMeshes = textRoot.GetComponentsInChildren<TextMesh>(true);

		if(tMeshes != null)
		{
			foreach(TextMesh t in tMeshes)
			{
				ChangeText(t, newText);
			}
		}
	}

	public static void ChangeTextShader(Transform textRoot, Shader newShader)
	{
		if(textRoot == null || newShader == null) return;
		
		MeshRenderer mRend = textRoot.GetComponent<MeshRenderer>();
		
		if(mRend != null && mRend.material != null)
		{
			mRend.material.shader = newShader;
		}
	}

	public static void ChangeSprite(Transform rendRoot, Sprite newSprite)
	{
		if(rendRoot == null) return;
		ChangeSprite(rendRoot.GetComponent<SpriteRenderer>(), newSprite);
	}

	public static void ChangeSprite(SpriteRenderer rend, Sprite newSprite)
	{
		if(rend != null)
		{
			rend.sprite = newSprite;
		}
	}

	/// <summary>
	/// Builds the result right to left, prepending one digit at a time and a comma after every
	/// third digit unless it was the leftmost; 1234567 becomes 1,234,567 and 123 stays 123.
	/// </summary>
	public static string AddCommaToInt(int score)
	{
		string scoreStr = score.ToString();
		string newStr = string.Empty;

		for(int i = 0; i < scoreStr.Length; i++)
		{
			newStr = scoreStr[scoreStr.Length - i - 1] + newStr;

			if((i + 1) % 3 == 0 && i != scoreStr.Length - 1) 
				newStr = "," + newStr;
		}

		return newStr;
	}

	/*
	 * Takes in array of indices with respective probabilities which add to 1
	 * Returns the index that was 'chosen'
	 */ 
	public static int GetIndexFromProbabilityArray(float[] probabilityArray)
	{
		// Walks a running total and returns the first index whose cumulative value reaches the
		// random pick; with [0.2, 0.5, 0.3] and a pick of 0.6 the totals are 0.2 then 0.7, so
		// index 1. Returns -1 for a null array or when the entries sum below the pick.
		if(probabilityArray == null) return -1;

		float randomPick = Random.Range(0.0f, 1.0f);

		float probabilityWalker = 0.0f;

		for(int i = 0; i < probabilityArray.Length; ++i)
		{
			// Zero entries are skipped so they are never chosen, even when the pick is exactly 0.
			if(probabilityArray[i] == 0.0f) continue;

			probabilityWalker = probabilityWalker + probabilityArray[i];

			if(randomPick <= probabilityWalker) return i;
		}

		return -1;
	}
	
	// Mutates original array
	public static void ShuffleArray<T>(ref T[] thisArray)
	{
		// Fisher–Yates shuffle from the last slot down; the integer Random.Range excludes its
		// upper bound, so i + 1 lets slot i stay in place.
		int randNum;
		T tempValue;

		for(int i = thisArray.Length - 1; i >= 0; --i)
		{
			randNum = Random.Range(0, i + 1);

			tempValue = thisArray[i];
			thisArray[i] = thisArray[randNum];
			thisArray[randNum] = tempValue;
		}
	}

	public static int GetMonthIndex(string monthName)
	{
		int monthIndex = -1;

		// Returns -1 for null, empty or unmatched input.
		if(string.IsNullOrEmpty(monthName) || monthName.Length < 1) return monthIndex;

		// Matching is by substring on the lowercased text, so any string containing a month name
		// resolves; the first match in January-to-December order wins.
		monthName = monthName.ToLower();

		// I know this looks ugly, but its one of the only ways to denote first char as english because of
		// locality codes
		if(monthName.Contains("january")){
			monthIndex = 0;
		}else if(monthName.Contains("february")){
			monthIndex = 1;
		}else if(monthName.Contains("march")){
			monthIndex = 2;
		}else if(monthName.Contains("april")){
			monthIndex = 3;
		}else if(monthName.Contains("may")){
			monthIndex = 4;
		}else if(monthName.Contains("june")){
			monthIndex = 5;
		}else if(monthName.Contains("july")){
			monthIndex = 6;
		}else if(monthName.Contains("august")){
			monthIndex = 7;
		}else if(monthName.Contains("september")){
			monthIndex = 8;
		}else if(monthName.Contains("october")){
			monthIndex = 9;
		}else if(monthName.Contains("november")){
			monthIndex = 10;
		}else if(monthName.Contains("december")){
			monthIndex = 11;
		}		

		return monthIndex;
	}

	// Some calculations
	public static void PrintStats(float[] results)
	{
		// Logs mean, minimum, maximum and population standard deviation, dividing by the count;
		// for [2, 4] the mean is 3 and the deviation 1.
		if(results == null || results.Length == 0) return;

		float total = 0.0f;
		float minVal = float.MaxValue;
		float maxVal = float.MinValue;
		
		for(int i = 0; i < results.Length; ++i)
		{
			total += results[i];

			if(results[i] < minVal) minVal = results[i];
			if(results[i] > maxVal) maxVal = results[i];
		}

		float avgVal = total / results.Length;

		// STDEV
		float runningVal = 0.0f;
		
		for(int i = 0; i < results.Length; ++i)
		{
			runningVal += Mathf.Pow((results[i] - avgVal), 2);
		}
		
		float stdVal = Mathf.Sqrt((float)runningVal / results.Length);

		Debug.Log("average out of " + results.Length + " tries: " + avgVal);
		Debug.Log("min value: " + minVal + " |max value: " + maxVal);
		Debug.Log("standard deviation: " + stdVal);
	}

	public static void PrintStats(int[] results)
	{
		if(results == null || results.Length == 0) return;

		
		// Copies into floats so both overloads share one calculation.
		float[] newResults = new float[results.Length];

		for(int i = 0; i < results.Length; ++i) newResults[i] = results[i];

		PrintStats(newResults);
	}
}

/*
 * Static helpers shared by the game's scripts: finding objects, reading and writing KigaState,
 * switching colliders and Animators, adding textures as states to a DalsadexAnimationState,
 * comparing sprites by texture name, a scene back-stack kept in IxriTix.KGAlgorithm.scenesNames,
 * and PlayerPrefs timers for ads and the help-us prompt. changeScene pushes the current scene
 * before loading so that backScene can pop it. The timers store deadlines as millisecond strings
 * and compare them with DateTime.Now.Ticks / 10000.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public abstract class DalsadexUtils
{
    /// <summary>
    /// PlayerPrefs key for the help-us deadline. A stored "0" or a missing key both read as 0.
    /// </summary>
    public const string NAME_IS_HELP_US = "helpus";
	public const string NAME_IS_ADS_REMOVED = "isR";
	/// <summary>
	/// 20 days in milliseconds: 1000 * 60 * 60 * 24 * 20 = 1,728,000,000. The L suffix makes the
	/// product long.
	/// </summary>
	public const long IS_ADS_TIME_WAIT = 1000L * 60 * 60 * 24 * 20;
    /// <summary>
    /// 7 days, which is 604,800,000 ms. The short wait below is 2 days, which is 172,800,000 ms.
    /// </summary>
    public const long IS_RATEUS_LONG_TIME_WAIT = 1000L * 60 * 60 * 24 * 7;
	public const long IS_RATEUS_SHORT_TIME_WAIT = 1000L * 60 * 60 * 24 * 2;

    public static GameObject FindGameObject(string name)
    {
        return GameObject.Find(name);
    }
    /// <summary>
    /// Short alias used by findGameObjectForToken. GameObject.Find returns null when no active
    /// object has the name.
    /// </summary>
    public static GameObject GO(string name)
    {
        return FindGameObject(name);
    }
    /// <summary>
    /// Returns -1 when the object is null or has no KigaState, so -1 must not be used as a real
    /// state.
    /// </summary>
    public static int getState(GameObject obj)
    {
        if (obj == null)
            return -1;
        KigaState state = (KigaState)obj.GetComponent ("KigaState");
        if (state == null)
            return -1;
        return state.state;
    }
    public static void setAnimatorState(GameObject go, bool state)
    {
        Animator anim = go.GetComponent<Animator>();
        if (anim != null)
            anim.enabled = state;
    }
    /// <summary>
    /// Null objects and objects without KigaState are ignored. Setting HIDE_STATE also disables the
    /// Animator, which freezes the current pose.
    /// </summary>
    public static void setState(GameObject obj, int value)
    {
        if (obj == null)
            return;
        KigaState state = (KigaState)obj.GetComponent ("KigaState");
        if (state == null)
            return;
        state.state = value;
        if (value == IxriTix.KGAlgorithm.HIDE_STATE)
        {
            setAnimatorState (obj, false);
        }
    }
    public static GameObject FindChild(string pRoot, string pName)
    {
        // Only direct children of the first object named pRoot are checked, and the first child
        // with a matching name wins. Grandchildren are not searched.
        Transform root = GameObject.Find(pRoot).GetComponent<Transform>();

        foreach (Transform child in root)
        {
            if (child.gameObject.name == pName)
                return child.gameObject;
        }

        return null;
    }
    public static bool getCollider2dState(GameObject go)
    {
        // True when at least one attached Box, Circle or Polygon collider is enabled. It is false
        // when none of these is attached.
        bool ret = false;
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        CircleCollider2D circle = go.GetComponent<CircleCollider2D>();
        PolygonCollider2D poly = go.GetComponent<PolygonCollider2D>();
        if (box != null)
            ret = ret || box.enabled;
        if (circle != null)
            ret = ret || circle.enabled;
        if (poly != null)
            ret = ret || poly.enabled;
        return ret;
    }
    public static void setCollider2dState(GameObject go, bool newState)
    {
        // Only these three collider types are switched. Other Collider2D types on the object are
        // left as they are.
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        CircleCollider2D circle = go.GetComponent<CircleCollider2D>();
        PolygonCollider2D poly = go.GetComponent<PolygonCollider2D>();
        if (box != null)
            box.enabled = newState;
        if (circle != null)
            circle.enabled = newState;
        if (poly != null)
            poly.enabled = newState;
    }
    public static void addCollider2d(GameObject go)
    {
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        CircleCollider2D circle = go.GetComponent<CircleCollider2D>();
        PolygonCollider2D poly = go.GetComponent<PolygonCollider2D>();
        bool has_anything = false;
        if (box != null)
            has_anything = true;
        if (circle != null)
            has_anything = true;
        if (poly != null)
            has_anything = true;

        // A BoxCollider2D is added only when none of the three types exists. A collider that is
        // present but disabled stays disabled.
        if (!has_anything)
        {
            go.AddComponent<BoxCollider2D>();
            go.GetComponent<BoxCollider2D>().enabled = true;
        }
    }
    /// <summary>
    /// Appends a one-state frame numbered above every state already used, and returns that number.
    /// The object needs a SpriteRenderer. Without DalsadexAnimationState it returns 0.
    /// </summary>
    public static int AddNewState(GameObject go, Texture2D texture)
    {
        DalsadexAnimationState animationState = go.GetComponent<DalsadexAnimationState>();
        if (animationState == null)
            return 0;

        // Искать максимальное состояние и добавить новое после пего
        int maxState = 1;
        // maxState starts at 1, so the first added state is at least 2. For example, frames
        // covering 1–3 and 5–5 give maxState 5, and the new frame holds state 6.
        foreach (DalsadexAnimationStateElement elem in animationState.frames)
        {
            maxState = Math.Max(Math.Max(elem.myStateFrom, elem.myStateTo), maxState);
        }

        DalsadexAnimationStateElement newElement = new DalsadexAnimationStateElement();
        newElement.colidor2d = DalsadexColidorState.NOT_CHANGE;
        newElement.myStateFrom = maxState + 1;
        newElement.myStateTo = maxState + 1;
        newElement.scale = 0;
        newElement.selfSprite = false;

        // Добавляем новый фрейм
        Rect textureRect = new Rect(0, 0, texture.width, texture.height);
        // Taking pixelsPerUnit from an existing sprite draws the new texture at the same world
        // scale. With no sprite found, Sprite.Create uses its default of 100.
        Sprite alreadySprite = go.GetComponent<SpriteRenderer>().sprite;
        if (alreadySprite == null)
            alreadySprite = DalsadexUtils.getAnySprite(go);
        if (alreadySprite != null)
        {
            float ppu = alreadySprite.pixelsPerUnit;
            newElement.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f), ppu);
        }
        else
            newElement.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f));

        // The sprite is named after the texture because AddTextureIfNotExists and equalSprites
        // match frames by texture name.
        newElement.sprite.texture.name = texture.name;
        newElement.sprite.name = texture.name;
        animationState.frames.Add(newElement);
        return maxState + 1;
    }



    /// <summary>
    /// Returns the first non-null sprite in frame order, or null.
    /// </summary>
    protected static Sprite getAnySprite(GameObject go)
    {
        if (go == null)
            return null;
        DalsadexAnimationState animationState = go.GetComponent<DalsadexAnimationState>();
        if (animationState == null)
            return null;

        foreach (DalsadexAnimationStateElement elem in animationState.frames)
        {
            if (elem.sprite != null)
                return elem.sprite;
        }

        return null;
    }

    /// <summary>
    /// This overload gives the new frame a range of count states and returns the first one. For
    /// example, maxState 5 and count 3 give states 6 to 8 and return 6. A count below 1 is treated
    /// as 1.
    /// </summary>
    public static int AddNewState(GameObject go, Texture2D texture, int count)
    {
        if (go == null || texture == null)
            return 0;
        if (count < 1)
            count = 1;
        DalsadexAnimationState animationState = go.GetComponent<DalsadexAnimationState>();
        if (animationState == null)
            return 0;

        // Искать максимальное состояние и добавить новое после пего
        int maxState = 1;
        foreach (DalsadexAnimationStateElement elem in animationState.frames)
        {
            maxState = Math.Max(Math.Max(elem.myStateFrom, elem.myStateTo), maxState);
        }

        DalsadexAnimationStateElement newElement = new DalsadexAnimationStateElement();
        newElement.colidor2d = DalsadexColidorState.NOT_CHANGE;
        newElement.myStateFrom = maxState + 1;
        newElement.myStateTo = maxState + count;
        newElement.scale = 0;
        newElement.selfSprite = false;

        // Добавляем новый фрейм
        Rect textureRect = new Rect(0, 0, texture.width, texture.height);
        Sprite alreadySprite = go.GetComponent<SpriteRenderer>().sprite;
        if (alreadySprite == null)
            alreadySprite = DalsadexUtils.getAnySprite(go);
        if (alreadySprite != null)
        {
            float ppu = alreadySprite.pixelsPerUnit;
            newElement.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f), ppu);
        }
        else
            newElement.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f));

        newElement.sprite.texture.name = texture.name;
        newElement.sprite.name = texture.name;
        animationState.frames.Add(newElement);
        return maxState + 1;
    }

    /// <summary>
    /// Sets the bool parameter, then enables the Animator when state is true and disables it when
    /// false.
    /// </summary>
    public static void setAnimationState(GameObject go, string paramName, bool state)
    {
        if (go != null)
        {
            Animator anim = go.GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetBool(paramName, state);
                if (state == false)
                    anim.enabled = false;
                else
                    anim.enabled = true;
            }
        }
    }
    /// <summary>
    /// Returns true without adding anything when stateId already lies in some frame's range. A null
    /// texture adds a frame with no sprite. Returns false only when the object or its
    /// DalsadexAnimationState is missing.
    /// </summary>
    public static bool AddFixedState(GameObject go, Texture2D texture, int stateId)
    {
        if (go == null)
            return false;
        DalsadexAnimationState animationState = go.GetComponent<DalsadexAnimationState>();
        if (animationState == null)
            return false;

        foreach (DalsadexAnimationStateElement elem in animationState.frames)
        {
            // Ranges are inclusive, so a frame covering 2–4 already holds stateId 3.
            if (stateId >= elem.myStateFrom && stateId <= elem.myStateTo)
                return true;
        }

        DalsadexAnimationStateElement newElement = new DalsadexAnimationStateElement();
        newElement.colidor2d = DalsadexColidorState.NOT_CHANGE;
        newElement.myStateFrom = stateId;
        newElement.myStateTo = stateId;
        newElement.scale = 0;
        newElement.selfSprite = false;

        Sprite alreadySprite = go.GetComponent<SpriteRenderer>().sprite;
        if (alreadySprite == null)
            alreadySprite = DalsadexUtils.getAnySprite(go);

        // ppu stays 0 when no sprite is found, and 0 selects the Sprite.Create overload without
        // pixelsPerUnit.
        float ppu = 0.0f;
        if (alreadySprite != null)
            ppu = alreadySprite.pixelsPerUnit;
        if (texture != null)
        {
            Rect textureRect = new Rect(0, 0, texture.width, texture.height);
            if (ppu != 0.0f)
                newElement.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f), ppu);
            else
                newElement.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f));
        }
        else
        {
            newElement.sprite = null;
        }

        animationState.frames.Add(newElement);
        return true;
    }
    /// <summary>
    /// The Texture2D and GameObject overloads put the same references into a new list. The
    /// overloads below build each element with that type's constructor that takes an element.
    /// </summary>
    public static List<Texture2D> listDuplicate(List<Texture2D> listToDuplicate)
    {
        List<Texture2D> listDuplicate = new List<Texture2D>();
        foreach (Texture2D elem in listToDuplicate)
            listDuplicate.Add(elem);
        return listDuplicate;
    }
    public static List<GameObject> listDuplicate(List<GameObject> listToDuplicate)
    {
        List<GameObject> listDuplicate = new List<GameObject>();
        foreach (GameObject elem in listToDuplicate)
            listDuplicate.Add(elem);
        return listDuplicate;
    }
    public static List<ActionOnGO> listDuplicate(List<ActionOnGO> listToDuplicate)
    {
        List<ActionOnGO> listDuplicate = new List<ActionOnGO>();
        foreach (ActionOnGO elem in listToDuplicate)
            listDuplicate.Add(new ActionOnGO(elem));
        return listDuplicate;
    }
    public static List<TripleGameObject> listDuplicate(List<TripleGameObject> listToDuplicate)
    {
        List<TripleGameObject> listDuplicate = new List<TripleGameObject>();
        foreach (TripleGameObject elem in listToDuplicate)
            listDuplicate.Add(new TripleGameObject(elem));
        return listDuplicate;
    }
    public static List<TexturePair> listDuplicate(List<TexturePair> listToDuplicate)
    {
        List<TexturePair> listDuplicate = new List<TexturePair>();
        foreach (TexturePair elem in listToDuplicate)
            listDuplicate.Add(new TexturePair(elem));
        return listDuplicate;
    }
    /// <summary>
    /// Matches by texture name only. On a match it returns that frame's myStateTo, the last state
    /// of its range; otherwise it adds a new state. Returns 0 for a null texture or a missing
    /// DalsadexAnimationState.
    /// </summary>
    public static int AddTextureIfNotExists(GameObject go, Texture2D texture)
    {
        DalsadexAnimationState animationState = go.GetComponent<DalsadexAnimationState>();
        if (animationState == null || texture == null)
            return 0;
        foreach (DalsadexAnimationStateElement elem in animationState.frames)
        {
            // The first frame in list order whose sprite's texture has the same name wins. Frames
            // without a sprite are skipped.
            if (elem.sprite != null && elem.sprite.texture.name == texture.name)
                return elem.myStateTo;
        }
        return DalsadexUtils.AddNewState(go, texture);
    }

    // Проверка на равенство только по текстурам (провекра GameObject может вызывать рассинхрон)
    public static bool equalSprites(GameObject go1, GameObject go2)
    {
        // If either side lacks an object, a renderer or a sprite, the result is false, so two
        // objects without sprites do not match. equalTexture, by contrast, treats a missing sprite
        // and a null texture as equal.
        if (go1 == null || go2 == null)
            return false;
        SpriteRenderer spr1 = go1.GetComponent<SpriteRenderer>();
        SpriteRenderer spr2 = go2.GetComponent<SpriteRenderer>();
        if (spr1 == null || spr2 == null)
            return false;
        if (spr1.sprite == null || spr2.sprite == null)
            return false;
        return spr1.sprite.texture.name == spr2.sprite.texture.name;
    }
	/*
	Метод проверяет спрайт объекта с некоторой текстурой (может быть null)
    */
	public static bool equalTexture(GameObject go1, Texture tex2)
	{
		if(go1 == null)
			return false;
		SpriteRenderer spr1 = go1.GetComponent<SpriteRenderer> ();
		if (spr1 == null)
			return false;

		if (spr1.sprite == null) {
			if (tex2 == null)
				return true;
			else
				return false;
		}

		if (tex2 == null)
			return false;

		return spr1.sprite.texture.name == tex2.name;
	}
    public static void moveGO(GameObject source, GameObject destPosition)
    {
        // Copies the world position of destPosition, and does nothing when either object is null.
        if (source != null && destPosition != null)
            source.transform.position = new Vector3(destPosition.transform.position.x,
                                                    destPosition.transform.position.y,
                                                    destPosition.transform.position.z);
    }

    public static void moveGO(GameObject source, Vector3 destPosition)
    {
        if (source != null)
            source.transform.position = new Vector3(destPosition.x,
                                                    destPosition.y,
                                                    destPosition.z);
    }


    public static void deactivate(GameObject go)
    {
        go.SetActive(false);
    }
    public static void changeScene(string newSceneName)
    {
        // The current scene is pushed before loading, so backScene returns to it.
        IxriTix.KGAlgorithm.scenesNames.Add(SceneManager.GetActiveScene().name);
        //Load the  Level
		SceneManager.LoadScene(newSceneName);
    }
    public static void changeSceneWithoutStack(string newSceneName)
    {
		SceneManager.LoadScene(newSceneName);
    }
    public static void backScene()
    {
        // With an empty stack nothing loads. Otherwise the last pushed scene is popped and loaded.
        if (IxriTix.KGAlgorithm.scenesNames.Count > 0)
        {
            string sceneName = IxriTix.KGAlgorithm.scenesNames[IxriTix.KGAlgorithm.scenesNames.Count - 1];
            IxriTix.KGAlgorithm.scenesNames.RemoveAt(IxriTix.KGAlgorithm.scenesNames.Count - 1);
            
			//Load the  Level
			SceneManager.LoadScene(sceneName);
        }
    }
    public static void playSound(AudioClip sound)
    {
        if (sound == null)
            return;
        // PlayOneShot on the main camera's AudioSource lets clips overlap instead of cutting each
        // other off.
        AudioSource playerSound = Camera.main.GetComponent<AudioSource>();
        playerSound.PlayOneShot(sound);
    }

    /// <summary>
    /// Builds a name from the template object's name, replacing "src" with the token's
    /// touchedObject name and "dst" with its secondObject name. It then applies the name pairs in
    /// paramList and looks up the result. For example, template "src_lid" with touched object "jar"
    /// looks up "jar_lid".
    /// </summary>
    public static GameObject findGameObjectForToken(GameObject findObject, IxriTix.Token token)
    {
        if (findObject == null)
            return null;
        // Заменить touchedObject
        string finalName = findObject.name;
        if (token != null && token.touchedObject != null)
            finalName = finalName.Replace("src", token.touchedObject.name);
        if (token != null && token.secondObject != null)
            finalName = finalName.Replace("dst", token.secondObject.name);

        // A pass repeats only while it changes the name, and at most 10 changing passes run. This
        // stops growth such as key "a" and value "aa".
        int repeatReplace = 10;
        while (token != null && repeatReplace > 0)
        {
            bool somethingReplace = false;
            foreach (List<KeyValuePair<GameObject, GameObject>> currentList in token.paramList)
            {
                foreach (KeyValuePair<GameObject, GameObject> elem in currentList)
                {
                    string newName = finalName.Replace(elem.Key.name, elem.Value.name);
                    if (newName != finalName)
                    {
                        somethingReplace = true;
                        finalName = newName;
                    }
                }
            }
            if (somethingReplace)
                --repeatReplace;
            else
                repeatReplace = 0;
        }
        return DalsadexUtils.GO(finalName);
    }

    /// <summary>
    /// Resolves both lists through the token and returns the fake objects, in their list order,
    /// that do not resolve to a not-fake object. A null eventNode gives an empty list. Two
    /// templates that resolve to the same object add it twice.
    /// </summary>
    public static List<GameObject> getFakeObjects(EventNode eventNode, IxriTix.Token token)
    {
        List<GameObject> finalList = new List<GameObject>();
        HashSet<GameObject> fastNotFakeFind = new HashSet<GameObject>();
        if (eventNode != null)
            foreach (GameObject notFakeObject in eventNode.notfakeObjects)
            {
                GameObject element = DalsadexUtils.findGameObjectForToken(notFakeObject, token);
                if (element != null)
                    fastNotFakeFind.Add(element);
            }
        
        if (eventNode != null && eventNode.fakeObjects != null)
            foreach (GameObject fakeObject in eventNode.fakeObjects)
            {
                GameObject currentElement = DalsadexUtils.findGameObjectForToken(fakeObject, token);
                if (currentElement != null && !fastNotFakeFind.Contains(currentElement))
                    finalList.Add(currentElement);
            }
        return finalList;
    }

    /// <summary>
    /// Stores a deadline string: the current time in milliseconds (Ticks / 10000) plus
    /// IS_ADS_TIME_WAIT, 20 days in milliseconds. Ads count as removed until that moment.
    /// </summary>
    public static void RemoveAds()
    {
		PlayerPrefs.SetString (NAME_IS_ADS_REMOVED, (DateTime.Now.Ticks / 10000 + IS_ADS_TIME_WAIT).ToString());
		PlayerPrefs.Save ();
    }
    /// <summary>
    /// Before a fixed calendar date this returns true whatever is stored. After that, it is true
    /// only while the stored deadline lies in the future.
    /// </summary>
    public static bool IsAdsRemoved()
    {
        System.DateTime curtime = System.DateTime.Now;
        System.DateTime deadline_day = new DateTime(2016, 6, 30);
        if (curtime < deadline_day)
            return true;
        // long.Parse throws if the stored string is not a number.
        long high_time = long.Parse(PlayerPrefs.GetString(NAME_IS_ADS_REMOVED, "0"));
        return ((high_time > System.DateTime.Now.Ticks / 10000));
    }
    public static void AddAds()
    {
		// A deadline of "0" is always in the past, so ads count as shown again.
		PlayerPrefs.SetString (NAME_IS_ADS_REMOVED, "0");
		PlayerPrefs.Save ();
    }
    /// <summary>
    /// Postpones the help-us prompt for 7 days. RemoveShortHelpUs below postpones it for 2 days.
    /// </summary>
    public static void RemoveLongHelpUs()
    {
        PlayerPrefs.SetString(NAME_IS_HELP_US, (DateTime.Now.Ticks / 10000 + IS_RATEUS_LONG_TIME_WAIT).ToString());
        PlayerPrefs.Save();
    }
	public static void RemoveShortHelpUs()
	{
		PlayerPrefs.SetString(NAME_IS_HELP_US, (DateTime.Now.Ticks / 10000 + IS_RATEUS_SHORT_TIME_WAIT).ToString());
		PlayerPrefs.Save();
	}
    public static bool IsHelpUsRemoved()
    {
        long high_time = long.Parse(PlayerPrefs.GetString(NAME_IS_HELP_US, "0"));
        // A 0 deadline is treated as the first run. This also happens after AddHelpUs stores "0",
        // so that call also leads to a fresh 2-day postponement, and true is returned here.
        if (high_time == 0)
        {
            // Первый заход в игру, просьбу оценить ненадолго откладываем
            DalsadexUtils.RemoveShortHelpUs();
            return true;
        }
        return ((high_time > System.DateTime.Now.Ticks / 10000));
    }
    public static void AddHelpUs()
    {
        PlayerPrefs.SetString(NAME_IS_HELP_US, "0");
        PlayerPrefs.Save();
    }
}

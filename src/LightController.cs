/*
 * Drives the world light shader. Each frame it eases a radius around the player toward a
 * depth-based target, writes the position and radius to the material's _Point, and packs up to
 * seven on-screen light sources into a small texture for the same material. A separate UI material
 * plays a closing and reopening circle for death, collection windows and the tutorial. Several of
 * these animations reset the shared lastRad field that Update eases from. Items registered with
 * StartLookOnItem are shown or hidden each frame by whether they fall inside the player's light or
 * a checked light source.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class LightController : Singleton<LightController> 
{
	//Свет у экрана смэрти
    public Camera standartCanvas;
    public Camera popupAlertCamera;
    public Material LightMaterial;
    public Material LightMaterialUI;
    public UpgradeWindowPanel Upgrader;
    private const int EYE_U_KEY_ID = 5;
    private bool sleepingLight;
    private float sleepingRad;
    private bool sleepingCorountineIsWorking;
    public DeathContoller deathController;
    public SleepController sleepController;
    public float deathTime;
    public bool deathCoroutine;
    private Coroutine dieLight;
    public GameObject uilightGO;
    private bool sleep;
    /// <summary>
    /// This is sent to the shader as x and y, with the radius as w.
    /// </summary>
    private Vector2 updatePos; //Место, куда смотрит свет
    private float updateRad;
    private bool checkNullItems;

    /// <summary>
    /// Fixed radius used while the player is asleep, or when the game is paused into sleep.
    /// </summary>
    public const float SLEEP_RAD = 0.7f;
    private float lighters = 1;
    /// <summary>
    /// Every registered light source. checkedLights holds the at most seven of these that are sent
    /// to the shader.
    /// </summary>
    private List<LighterBehaviour> LightsWithR = new List<LighterBehaviour>();
    /// <summary>
    /// The texture currently bound to the material, kept so it can be destroyed when replaced.
    /// </summary>
    private Texture2D lightsTexture;

	/// <summary>
	/// Base duration, in seconds, of the window light animations.
	/// </summary>
	private float windowAnimTime = 0.615f;

    /// <summary>
    /// Margin, in world units, added around the camera view when choosing which lights to send.
    /// </summary>
    private const float THRESHOLD = 10;
    public LightController()
    {
        Singleton<LightController>.Instance = this;
    }

    private void Awake()
    {
        if(LightMaterial == null)
            throw new NullReferenceException("LightMaterial");
		// The render queue is copied from the UI Image's default material, so the light draws in
		// the same queue.
		LightMaterial.renderQueue = GetComponent<UnityEngine.UI.Image>().defaultMaterial.renderQueue;

		LightMaterialUI.renderQueue = uilightGO.GetComponent<UnityEngine.UI.Image>().defaultMaterial.renderQueue;
        if (Upgrader == null)
            throw new NullReferenceException("Upgrader");
        // The eye upgrade's maximum feeds the depth radius in GetRad, so it must be loaded first.
        Upgrader.Load(EYE_U_KEY_ID);
    }

    public void Save()
    {
        Upgrader.Save();
    }

    System.Collections.IEnumerator DeathCoroutine()
    {
        uilightGO.SetActive(true);
        Transform tpos = PlayerController.Instance.transform;
        float t = 0;
        float lastRad = maxUIRange;
        while (t < 1)
        {
            // The circle closes over deathTime seconds. For example, with deathTime 2 and
            // maxUIRange 17 the radius is 8.5 after one second.
            t += Time.deltaTime / (deathTime);
            float rad = Mathf.Lerp(lastRad, 0, t);
            LightMaterialUI.SetVector("_Point", new Vector4(tpos.position.x, tpos.position.y, 0, rad));
            yield return 0f;
        }

        // The reopening runs only if the player is still dead. The player is sent to the kennel,
        // then the circle opens to the depth radius at the new position.
        if (!DeathContoller.Instance.IsAlive)
        {
            DeathContoller.Instance.DieToKennel();
            DeathContoller.Instance.StartDeathCoroutine();
            t = 0;
            // This resets the world light's eased radius, so it starts wide once play resumes.
            this.lastRad = maxUIRange;
            while (t < 1)
            {
                t += Time.deltaTime / (deathTime);
                float rad = Mathf.Lerp(0, GetRad(tpos.position.y), t);
                LightMaterialUI.SetVector("_Point", new Vector4(tpos.position.x, tpos.position.y, 0, rad));
                yield return 0f;
            }
        }
        deathCoroutine = false;
        uilightGO.SetActive(false);
    }
    void Start()
    {
        uilightGO.SetActive(false);
    }

    public void ShowCollectionWindow(System.Action onEndAction)
    {
        StartCoroutine(WindowShowCoroutine(onEndAction));
    }

    public void ShowTutorialLight()
    {
        StartCoroutine(TutorialFinalShowCoroutine());
    }

    System.Collections.IEnumerator TutorialFinalShowCoroutine()
    {
        uilightGO.SetActive(true);
        var pos = PlayerController.Instance.transform.position;
        float t = 0;
        float lastRad = maxUIRange;
        while (t < 1)
        {
            // The circle closes in four times the window time and is never reopened; uilightGO
            // stays active.
            t += Time.deltaTime / (windowAnimTime * 4);
            float rad = Mathf.Lerp(lastRad, 0, t);
            LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0, rad));
            yield return 0f;
        }
    }

    public void HideCollectionWindow(System.Action onEndAction)
    {
        // Stopping every coroutine on this component cancels any running show, tutorial or death
        // light before the hide starts.
        StopAllCoroutines();
        StartCoroutine(WindowHideCoroutine(onEndAction));
    }

    public float maxUIRange = 17;

    float lastRad = 12;

    System.Collections.IEnumerator WindowShowCoroutine(System.Action onEndAction)
    {
        uilightGO.SetActive(true);
        // The position is captured once, so the circle stays where the player was when the window
        // opened.
        var pos = PlayerController.Instance.transform.position;
        SoundsController.instance.PlaySoundUI(AudioTypes.POPUP_APPEAR);
        float t = 0;
        float rad = 0;
        while (t < 1)
        {
            t += Time.deltaTime / (windowAnimTime);
            // The circle closes from radius 12 to 0, the callback runs while the screen is
            // covered, and then it reopens over twice the time.
            rad = Mathf.Lerp(12, 0, t);
            LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0, rad));
            yield return 0f;
        }
        if(onEndAction != null)
            onEndAction();
        t = 0;
        // The world light will ease in from maxUIRange after the window appears.
        lastRad = maxUIRange;
        while (t < 1)
        {
            t += Time.deltaTime / (windowAnimTime * 2);
            rad = Mathf.Lerp(0, 12, t);
            LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0, rad));
            yield return 0f;
        }
        deathCoroutine = false;
        uilightGO.SetActive(false);
    }

    System.Collections.IEnumerator WindowHideCoroutine(System.Action onEndAction)
    {
        uilightGO.SetActive(true);
        SoundsController.instance.PlaySoundUI(AudioTypes.POPUP_DISAPPEAR);
        Transform tpos = PlayerController.Instance.transform;
        float t = 0;
        float rad = 0;
        float lastRad = this.lastRad;
        while (t < 1)
        {
            t += Time.deltaTime / (windowAnimTime);
            rad = Mathf.Lerp(12, 0, t);
            LightMaterialUI.SetVector("_Point", new Vector4(tpos.position.x, tpos.position.y, 0, rad));
            yield return 0f;
        }
        if (onEndAction != null)
            onEndAction();
        SoundsController.instance.OnWindoworPauseClose();

        t = 0;
        // The world light is set straight to its target radius, so there is no easing after the
        // window closes.
        this.lastRad = GetRad(tpos.position.y);
        while (t < 1)
        {
            t += Time.deltaTime / (windowAnimTime);
            rad = Mathf.Lerp(0, 12, t);
            LightMaterialUI.SetVector("_Point", new Vector4(tpos.position.x, tpos.position.y, 0, rad));
            yield return 0f;
        }
        deathCoroutine = false;
        uilightGO.SetActive(false);
    }

    public void StartDieLight()
    {
        deathCoroutine = true;
        // The handle is kept so StopDieLight can stop just this coroutine.
        dieLight = StartCoroutine(DeathCoroutine());
    }

    public void StopDieLight()
    {
        deathCoroutine = false;
        if (dieLight != null)
            StopCoroutine(dieLight);
        uilightGO.SetActive(false);
    }

    public void EnableSleepGO()
    {
    }

    float GetSleepRad()
    {
		// Besides returning the constant, this refreshes the sleep flag as a side effect.
		sleep = SleepController.Instance.IsSleeping || !DeathContoller.Instance.IsAlive;
		return LightController.SLEEP_RAD;
    }

    private void Update()
    {
        updatePos = PlayerController.Instance.transform.position;
        // Each frame the radius moves a deltaTime × 5 fraction of the way to the target, about 8%
        // per frame at 60 fps, which gives a smooth ease.
        updateRad = Mathf.Lerp(lastRad, GetRad(updatePos.y), Time.deltaTime * 5f);
        lastRad = updateRad;
        LightMaterial.SetVector("_Point", new Vector4(updatePos.x, updatePos.y, 0, lastRad));

        UpdateLights();
        CheckItems();
    }

    void OnDrawGizmos()
    {
    }

    float FactRad
    {
        get
        {
            // Maps the shader radius to a world reach in three linear pieces. For example, 0.7
            // gives 0.95, 2.65 gives 2.25, 8.4 gives 4.5 and 14.4 gives 6.
            if (lastRad < 2.65f)
            {
                return Mathf.Lerp(0.95f, 2.25f, (lastRad - LightController.SLEEP_RAD)/1.95f);
            }
            else if (lastRad < 8.4f)
            {
                return Mathf.Lerp(2.25f, 4.5f, (lastRad - 2.65f)/(8.4f - 2.65f));
            }
            return Mathf.Lerp(4.5f, 6, (lastRad - 8.4f) / 6);
        }
    }

    void CheckItems()
    {
        var en = lookingItems.GetEnumerator();
        while(en.MoveNext())
        {
            // Null entries are only flagged here, because removing from the set during enumeration
            // would throw. They are removed after the loop.
            if(en.Current == null)
            {
                checkNullItems = true;
            }
            else if (ItemInRad(en.Current))
            {
                // Visibility calls are made only on a change of state, not every frame.
                if (!en.Current.ShowedByLight)
                    en.Current.ShowByVisible();
            }
            else
            {
                if (en.Current.ShowedByLight)
                    en.Current.HideByVisible();
            }
        }
        if (checkNullItems)
        {
            checkNullItems = false;
            lookingItems.Remove(null);
        }
    }
    
    bool ItemInRad(ItemBehaviour item)
    {
        var rad = FactRad;
        // The extra 0.5 lets an item count as lit when part of its cell is in reach, measured from
        // the cell position.
        if(Vector3.Distance(item.inBlock.Position, PlayerController.Instance.transform.position) <= rad + 0.5f)
            return true;
        if (LightsWithR.Count <= 0)
        {
            return false;
        }
        // Only the lights sent to the shader, up to seven, are tested, so off-screen lights never
        // reveal items.
        for (int i = 0; i < checkedLights.Count; ++i)
        {
            if (Vector3.Distance(item.inBlock.Position, checkedLights[i].transform.position) <= checkedLights[i].FactRange + 0.5f)
                return true;
        }
        return false;
    }

    void OnApplicationPause(bool value)
    {
        // On pause, a living player who is on the ground, and allowed to sleep, gets the sleep
        // radius at once, with no easing.
        if(value)
        {
            if(!DeathContoller.Instance.IsAlive)
                return;
            if (DogBehaviour.instance.InAir())
                return;
            if(!SleepController.CanSleepOnPause())
                return;
			
            var pos = (Vector2)PlayerController.Instance.transform.position;
            lastRad = LightController.SLEEP_RAD;
            LightMaterial.SetVector("_Point", new Vector4(pos.x, pos.y, 0, lastRad));
            return;
        }
    }

    float GetRad(float yPos)
    {
        if (SleepController.Instance.IsSleeping)
        {
            return GetSleepRad();
        }

		// The radius shrinks with depth and grows with the eye upgrade times the buff modifier,
		// never below 1. For example, with a product of 5, y = -6 gives (15 - 2) / 5 = 2.6, and y
		// = -10 gives 1.
		var rad = Mathf.Max(1, 
			(15 - 2 * (Mathf.Abs(yPos) - Upgrader.GetMaxValue()*BuffController.Instance.GetDogLightModify()))/5
		);
        // Near the surface the radius runs from 2.65 at y = -1 to 14.4 at y = 1, so y = 0 gives
        // about 8.5. Any lower y is capped at 2.65.
        if(yPos > -1)
            rad = Mathf.Lerp(2.65F, 14.4f, (yPos + 1) / 2);
        else if (rad > 2.65f)
            rad = 2.65f;
        return rad;
    }

    /// <summary>
    /// The capacity matches the cap of seven lights in UpdateLights.
    /// </summary>
    List<LighterBehaviour> checkedLights = new List<LighterBehaviour>(7);


    /// <summary>
    /// Есть ли активный факел у игрока рядом?
    /// </summary>
    /// <returns></returns>
    public bool IsActiveTorchNearPlayer(Vector2 pos)
    {
        return LightsWithR.Any(light => {
            // This test uses Range, while IsNearEnemyLight uses maxRange.
            return Vector2.Distance(light.transform.position, pos) <= light.Range;
        });
    }

    /// <summary>
    /// Возвращает ближайший костер.
    /// </summary>
    /// <returns></returns>
    public LighterBehaviour GetNearestFire()
    {
        return GetNearestFire(PlayerController.Instance.transform.position);
    }

    public LighterBehaviour GetNearestFire(Vector3 pos)
    {
        float minDist = float.MaxValue;
        float currDist = float.MaxValue;
        LighterBehaviour closestFire = null;
        foreach (var f in LightsWithR)
        {
            currDist = Vector2.Distance(f.transform.position, pos);
            // Only a light whose FactRange contains the position can win. With none, the result is
            // null.
            if (currDist < minDist && currDist < f.FactRange)
            {
                closestFire = f;
                minDist = Vector2.Distance(f.transform.position, pos);
            }
        }
        return closestFire;
    }

    public void AddLight(LighterBehaviour r)
    {
        // The shader data is rebuilt at once, without waiting for the next frame.
        LightsWithR.Add(r);
        UpdateLights();
    }

    public void RemoveLight(LighterBehaviour r)
    {
        LightsWithR.Remove(r);
        UpdateLights();
    }

    public void UpdateLights()
    {
        if (LightsWithR.Count > 0)
        {
            float height = 2f * Camera.main.orthographicSize;
            float width = height * Camera.main.aspect;

            // The camera view is grown by THRESHOLD on each side. The width and height gain 20,
            // which is twice that margin.
            Rect r = new Rect(Camera.main.transform.position.x - width * 0.5f - THRESHOLD, Camera.main.transform.position.y - height * 0.5f - THRESHOLD, width + 20, height + 20);
            List<LighterBehaviour> checkedLightBehaviours = checkedLights;
            checkedLightBehaviours.Clear();
            for (int i = 0; i < LightsWithR.Count; i++)
            {
                // Each light is treated as a square of side maxRange centered on it. Lights are
                // taken in list order until seven overlap, not nearest first.
                if (r.Overlaps(new Rect(LightsWithR[i].transform.position.x - LightsWithR[i].maxRange/2f, LightsWithR[i].transform.position.y - LightsWithR[i].maxRange/2f, LightsWithR[i].maxRange, LightsWithR[i].maxRange)))
                {
                    checkedLightBehaviours.Add(LightsWithR[i]);
                    if (checkedLightBehaviours.Count >= 7)
                        break;
                }
            }

            int count = checkedLightBehaviours.Count;
            if (count > 0)
            {
                // A 1 × (count × 3) column holds three pixels per light: x, then y, then range.
                // The shader reads count from _LightsSize.
                Texture2D texture = new Texture2D(1, count * 3, TextureFormat.RGBA32, false, false);
                for (int i = 0; i < count; i++)
                {
                    texture.SetPixel(0, (i * 3), EncodeToColor(checkedLightBehaviours[i].transform.position.x));
                    texture.SetPixel(0, (i * 3) + 1, EncodeToColor(checkedLightBehaviours[i].transform.position.y));
                    texture.SetPixel(0, (i * 3) + 2, EncodeToColor(checkedLightBehaviours[i].Range));
                }
                texture.Apply();
                LightMaterial.SetInt("_LightsSize", count);
                LightMaterial.SetTexture("_Lights", texture);
                // The texture of the frame before is no longer shown.
                if (lightsTexture != null)
                    Destroy(lightsTexture);
                lightsTexture = texture;
                return;
            } 
        }
        // Reached when no light is registered or none is near the view, so the shader draws no
        // extra lights.
        LightMaterial.SetInt("_LightsSize", 0);
    }

    private Color EncodeToColor(float f)
    {
        // Magnitudes above 255 would not fit the integer byte, so they throw.
        if (Mathf.Abs(f) > 255) throw new Exception("Encoded number > 255");
        byte sign = (byte)(Mathf.Sign(f) == 1 ? 0 : 255); //Трек P 44,45 строка.
        byte number = (byte)Math.Abs(f);
        float m;
        byte m1 = LightController.GetNextByte(f, out m);
        byte m2 = LightController.GetNextByte(m, out m);
        // The channels are R = sign (255 for negative, 0 otherwise, zero included), G = integer
        // part, B = first two decimals, and A = next two. For example, -12.3456 gives roughly
        // (255, 12, 34, 56).
        return new Color32(sign, number, m1, m2);
    }

    public static byte GetNextByte(float floatIn, out float floatOut)
    {
        floatIn = Mathf.Abs(floatIn);
        // Only the fractional part is kept. Two decimal digits are then shifted out, giving 0–99.
        // For example, 0.3456 returns 34 and passes 0.56 on as floatOut.
        floatIn -= (int)floatIn;
        byte result = 0;
        for (int i = 0; i < 2; i++)
        {
            floatIn *= 10;
            int digit = (int)floatIn;
            floatIn -= digit;
            if (result != 0) result *= 10;
            result += (byte)digit;
        }
        floatOut = floatIn;
        return result;
    }

    public bool IsNearEnemyLight(Vector3 position)
    {
        return LightsWithR.Any(light => {
            return Vector2.Distance(light.transform.position, position) <= light.maxRange;
        });
    }

    /// <summary>
    /// Предмет ищут, когда луч в одной точке дольше положенного
    /// </summary>
    /// <param name="item"></param>
    public void StartLookOnItem(ItemBehaviour item)
    {
        // The set ignores an item added twice.
        lookingItems.Add(item);
    }

    /// <summary>
    /// Прерывают время поиска предмета.
    /// </summary>
    /// <param name="item"></param>
    public void StopLookOnItem(ItemBehaviour item)
    {
        if (lookingItems.Contains(item))
            lookingItems.Remove(item);
    }


    private HashSet<ItemBehaviour> lookingItems = new HashSet<ItemBehaviour>();
}

/*
 * Drives the dog's slow state. IsSlowDog is true when any of food, health or energy is under its
 * boundary. Check turns that into the isSlowNow flag and switches the sound, and Update animates a
 * gray fade circle around the dog from that flag every frame. Check must be called from outside;
 * Update only reads the flag.
 */
using UnityEngine;

public class SlowDogController : MonoBehaviour {
    public static SlowDogController instance;
    EnergyController Energy;
    FoodController Food;
    HealthController Health;
    DeathContoller Death;
    Transform dogT;
    bool isSlowNow;
    
    public Material FadeGrayMaterial;
    public GameObject fadeGO;
    public float MaxFadeRange;
    public float MinFadeRange;
    public float CurrentFadeRange;

    void Awake() {
        instance = this;
        Energy = Singleton<EnergyController>.Instance;
        Food = Singleton<FoodController>.Instance;
        Health = Singleton<HealthController>.Instance;
        Death = Singleton<DeathContoller>.Instance;
    }

    void Start() {
        dogT = Singleton<PlayerController>.Instance.transform;

        // Uses the light overlay image's default material render queue so the gray fade draws in
        // the same queue slot.
        FadeGrayMaterial.renderQueue = Singleton<LightController>.Instance.GetComponent<UnityEngine.UI.Image>().defaultMaterial.renderQueue;
    }

    public void Check() {
        if (IsSlowDog()) {
            // Returning when the state is unchanged makes the sound switch only on transitions,
            // not on every call.
            if (isSlowNow) return;
            isSlowNow = true;
            SoundsController.instance.SetSlowSound(true, 0.7f);
        } else {
            if (!isSlowNow) return;
            isSlowNow = false;
            SoundsController.instance.SetSlowSound(false, 0.7f);
        }
    }
    
    void Update() {
        if (isSlowNow) {
            // The radius shrinks one unit per second. With Max 5 and Min 1 it takes four seconds
            // to reach the floor.
            CurrentFadeRange -= Time.deltaTime;
            if (CurrentFadeRange < MinFadeRange) CurrentFadeRange = MinFadeRange;
            if (CurrentFadeRange < MaxFadeRange && !fadeGO.activeSelf) fadeGO.SetActive(true);
            Vector3 point = dogT.position;
            // The shader point packs the dog's x, its y lowered by 0.2, and the current radius in
            // w.
            FadeGrayMaterial.SetVector("_Point", new Vector4(point.x,point.y-0.2f,0,CurrentFadeRange));
        } else {
            // Once the radius is back at the maximum, the overlay is hidden and no further shader
            // updates are sent.
            if (CurrentFadeRange >= MaxFadeRange) {
                if (fadeGO.activeSelf) fadeGO.SetActive(false);
                return;
            }
            CurrentFadeRange += Time.deltaTime;
            Vector3 point = dogT.position;
            FadeGrayMaterial.SetVector("_Point", new Vector4(point.x, point.y - 0.2f, 0, CurrentFadeRange));
        }
    }

    public static bool IsSlowDog() {
        return (Singleton<FoodController>.Instance.IsUnderBoundaryValue(true) || Singleton<HealthController>.Instance.IsUnderBoundaryValue() || Singleton<EnergyController>.Instance.IsUnderBoundaryValue(true));
    }
}

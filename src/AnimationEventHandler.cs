/// <summary>
/// Relays animation events: OnEvent and OnEvent2 send the messages named by method and method2 to
/// target and target2, with target defaulting in Awake to the parent object.
/// </summary>
public class AnimationEventHandler : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject target;
    public UnityEngine.GameObject target2;
    public string method;
    public string method2;

    private void Awake()
    {
        if (target == null)
        {
            target = transform.parent.gameObject;

        }
    }

    public void OnEvent()
    {
        if (target != null)
        {
            target.SendMessage(method);
        }
    }

    public void OnEvent2()
    {
        if (target2 != null)
        {
            target2.SendMessage(method2);
        }
    }
}

using UnityEngine;

/// <summary>
/// Contains only empty Unity callbacks. Input is read in GameManager.Update.
/// </summary>
public class InputManager : MonoBehaviour
{
    //Start is called before the first frame update
    void Start()
    {
        
    }

    //Update is called once per frame
    void Update()
    {
        
    }
}

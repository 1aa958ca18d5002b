/*
 * Hosts a Steam lobby when this object is left-clicked, found by a ray from the main camera
 * through the cursor.
 */
using UnityEngine;

public class FunnyButton : MonoBehaviour
{
    public SteamLobby steamLobby;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // The nearest collider hit must be this object, so anything in front of it takes
                // the click.
                if (hit.transform.gameObject.Equals(this.gameObject))
                {
                    steamLobby.HostLobby();
                }
            }
        }
    }
}

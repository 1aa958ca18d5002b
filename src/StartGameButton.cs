/*
 * Toggles the local player's ready state when this object is left-clicked, found by a ray from the
 * main camera through the cursor.
 */
using Mirror;
using UnityEngine;

public class StartGameButton : MonoBehaviour
{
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
                if (hit.transform.gameObject.Equals(this.gameObject))
                {
                    // The ready flag is read from the local player's PlayerInfoDisplay, and
                    // nothing happens if that object has none.
                    PlayerInfoDisplay localPlayerNamePlate = NetworkClient.localPlayer.gameObject.GetComponent<PlayerInfoDisplay>();
                    if (localPlayerNamePlate != null)
                    {
                        localPlayerNamePlate.ChangeReadyState(!localPlayerNamePlate.ready);
                    }
                }
            }
        }
    }
}

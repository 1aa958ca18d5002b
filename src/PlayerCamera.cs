/*
 * Drives the owning player's camera: first-person mouse look while alive, and an orbit around a
 * smoothed focus point while PlayerDeath.dead is set. Awake waits 100 ms, then on copies without
 * authority destroys the three cameras and this component, or else locks the cursor and sets inst.
 * Update does nothing without authority or while the game is paused.
 */
using Mirror;
using System.Threading.Tasks;
using UnityEngine;

public class PlayerCamera : NetworkBehaviour
{
    public static PlayerCamera inst;
    public float sensitivity;

    public float minX = -60;

    public float maxX = 60;

    public Camera cam;

    public Camera uiCam;
    public Camera modelCam;

    float rotY;
    float rotX;


    Vector2 orbitAngles = new Vector2(45, 0);
    float focusRadius = 1.25f;
    float focusCentering = 0.75f;
    Vector3 focusPoint;
    Vector2 mouseInput;

    Vector3 camOffset = new Vector3(0, 2, 0);
    float camDist = 10;
    private async void Awake()
    {
        await Task.Delay(100);

        if (!hasAuthority)
        {
            Destroy(cam.gameObject);
            Destroy(uiCam.gameObject);
            Destroy(modelCam.gameObject);

            Destroy(this);
            return;
        }
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        inst = this;
    }
    void Update()
    {
        if (!hasAuthority || GameState.GamePaused)
        {
            return;
        }

        if (!PlayerDeath.dead)
        {
            cam.transform.localPosition = new Vector3(0, .25f, 0);
            orbitAngles = new Vector2(45, 0);
            rotY += Input.GetAxis("Mouse X") * sensitivity;
            rotX += Input.GetAxis("Mouse Y") * sensitivity;
            // Pitch stays within minX..maxX (default -60..60), and yaw turns the whole body rather
            // than the camera.
            rotX = Mathf.Clamp(rotX, minX, maxX);

            transform.localEulerAngles = new Vector3(0, rotY, 0);
            cam.transform.localEulerAngles = new Vector3(-rotX, 0, 0);
        }
        else
        {
            Debug.LogError("FUCK");
            // Mouse Y becomes negated pitch on x and Mouse X becomes yaw on y, matching the axis
            // order of Quaternion.Euler.
            mouseInput = new Vector2(Input.GetAxis("Mouse Y") * -1, Input.GetAxis("Mouse X"));
            Debug.Log("mouse input: " + mouseInput);

            UpdateFocusPoint();
            ManualRotation();

            Quaternion lookRotation = Quaternion.Euler(orbitAngles);
            Vector3 dir = lookRotation * Vector3.forward;
            Vector3 pos = focusPoint + camOffset - dir * camDist;

            cam.transform.SetPositionAndRotation(pos, lookRotation);
        }
    }

    void UpdateFocusPoint()
    {
        Vector3 targetPoint = transform.position;
        float distance = Vector3.Distance(targetPoint, focusPoint);
        float t = 1;
        if (distance > 0.01f && focusCentering > 0)
        {
            // t is the share of the gap kept after a frame: with focusCentering 0.75, a quarter of
            // the gap remains after one second at any frame rate.
            t = Mathf.Pow(1 - focusCentering, Time.deltaTime);
        }
        if (distance > focusRadius)
        {
            // This caps the gap at focusRadius: at distance 5 with radius 1.25, t is at most 0.25,
            // so the focus stays 1.25 from the player.
            t = Mathf.Min(t, focusRadius / distance);
        }
        focusPoint = Vector3.Lerp(targetPoint, focusPoint, t);
    }

    void ManualRotation()
    {
        if (mouseInput.x < -0.001f || mouseInput.x > 0.001f || mouseInput.y < -0.001f || mouseInput.y > 0.001f)
        {
            // Unscaled time keeps the orbit turning even when the time scale changes.
            orbitAngles += sensitivity * 200f * mouseInput * Time.unscaledDeltaTime;
        }

        orbitAngles.x = Mathf.Clamp(orbitAngles.x, -89f, 89f);

        // A single add or subtract brings yaw back into 0..360 whenever it moves by less than a
        // full turn in one frame.
        if (orbitAngles.y < 0f)
        {
            orbitAngles.y += 360f;
        }

        else if (orbitAngles.y >= 360f)
        {
            orbitAngles.y -= 360f;
        }
    }
}

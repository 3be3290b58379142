/*
 * Follows the player with an exponential ease. The camera's starting z is kept as the rig's depth,
 * or three quarters of it while zoomed. Update must be called each frame after construction, and
 * ResetPosition jumps straight to the target.
 */
using EZCameraShake;
using UnityEngine;

// Moves a rig holding Camera.main after Murphy; shakes act on the camera itself, inside the rig.
public class CameraController
{
    const float followSpeed = 4f;
    const float zoomFactor = 0.75f;

    readonly LevelController level;
    readonly Transform camera;
    readonly Transform rig;
    readonly float distance;
    bool zoomed;

    public CameraController(LevelController level)
    {
        this.level = level;
        camera = Camera.main.transform;
        distance = camera.position.z;
        rig = new GameObject("CameraRig").transform;
        rig.position = camera.position;
        camera.SetParent(rig, true);
    }

    Vector3 Target()
    {
        var target = level.player.transform.position;
        // E.g. a starting z of -10 becomes -7.5 when zoomed, which brings the camera nearer.
        target.z = zoomed ? distance * zoomFactor : distance;
        return target;
    }

    public void ResetPosition()
    {
        rig.position = Target();
    }

    public void Update()
    {
        // 1 - exp(-4·dt) makes the ease independent of frame rate: at dt 0.016 about 6% of the gap
        // closes per frame, and about 98% per second.
        rig.position = Vector3.Lerp(rig.position, Target(), 1f - Mathf.Exp(-followSpeed * Time.deltaTime));
    }

    public void SetZoomed(bool zoomed)
    {
        this.zoomed = zoomed;
    }

    public void Shake(float amount)
    {
        // The strength is twice amount. Position moves only in x and y and rotation only about z,
        // so the shake never changes depth.
        var shake = new ShakeInstance(amount * 2f, 10f, 0f, 1f);
        shake.PositionInfluence = new Vector3(0.25f, 0.25f, 0f);
        shake.RotationInfluence = new Vector3(0f, 0f, 1f);
        Utils.Shake(camera.gameObject, shake);
    }
}

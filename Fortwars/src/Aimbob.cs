/*
 * Drives the camera each frame: it sits at the local player's eye and takes the eye angles plus a
 * decaying recoil offset. The field of view is scaled by a multiplier that eases toward its
 * target. RecoilFire sets a kick target that UpdateRecoil chases and then lets fall back to rest.
 */
using Sandbox;
namespace Fortwars;

public sealed class Aimbob : Component
{

    public Angles AngleOffset { get; set; }
    /// <summary>
    /// Set whenever a component is enabled, so the most recently enabled one wins.
    /// </summary>
    public static Aimbob Instance { get; set; }
    private Rotation CurrentRotation { get; set; }
    private Rotation TargetRotation { get; set; }
    [Property] private float Snappiness { get; set; }
    [Property] private float ReturnSpeed { get; set; }
    public float FOVMult { get; set; } = 1f;
    public float FOVMultTarget { get; set; } = 1f;

    protected override void OnEnabled() {
        Instance = this;
    }

    protected override void OnPreRender() {
        PlayerController playerController = PlayerController.Local;
        if (!playerController.IsValid() || !Scene.Camera.IsValid()) {
            return;
        }

        UpdateRecoil();
        
        FOVMult = FOVMult.LerpTo(FOVMultTarget, 10f * Time.Delta);
        
        WorldPosition = playerController.Eye.WorldPosition;
        
        var eyeAngles = playerController.Eye.WorldRotation.Angles() + AngleOffset;
        WorldRotation = eyeAngles;
        
        // An OverrideFOV of zero means the preference-based vertical field of view is used
        // instead.
        Scene.Camera.FieldOfView = (playerController.OverrideFOV == 0 ? Screen.CreateVerticalFieldOfView( Preferences.FieldOfView ) : playerController.OverrideFOV) * FOVMult;
    }
    
    private void UpdateRecoil() {
        TargetRotation = Rotation.Lerp(TargetRotation, Rotation.Identity, ReturnSpeed * Time.Delta);
        CurrentRotation = Rotation.Slerp(CurrentRotation, TargetRotation, Snappiness * Time.Delta);
        AngleOffset = CurrentRotation;
    }
    
    public void RecoilFire(Vector3 recoil) {
        // Replaces any pending kick rather than adding to it; pitch is fixed, while yaw and roll
        // are random within ±y and ±z.
        TargetRotation = new Angles( recoil.x, Game.Random.Float( -recoil.y, recoil.y ), Game.Random.Float( -recoil.z, recoil.z ) ).ToRotation();
    }
}

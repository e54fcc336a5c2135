using Photon.Pun;
using UnityEngine;

/// <summary>
/// Drives the Animator from PlayerMoveManager's static events; only the local player's instance
/// subscribes.
/// </summary>
public class PlayerAnimationController : MonoBehaviourPun
{
    ///Animator Refrences
    Animator animator;
    ///Speed For Walking And Running
    private float speed;

    private void OnEnable () {
        ///For Multiplayer
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;
        ///Attach Animator
        animator = GetComponent<Animator>();
        ///All Events In Character MOvement Manager 
            PlayerMoveManager.OnIdle += Idle;
            PlayerMoveManager.OnFall += Fall;
            PlayerMoveManager.OnWalk += Walk;
            PlayerMoveManager.OnRun += Run;
            PlayerMoveManager.OnJump += Jump;

	}

    /// <summary>
    /// Uses the same ownership check as OnEnable so only instances that subscribed unsubscribe.
    /// </summary>
    private void OnDisable(){
        ///For Multiplayer
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;
        ///Delegate has been subscribed
        PlayerMoveManager.OnIdle -= Idle;
        PlayerMoveManager.OnFall -= Fall;
        PlayerMoveManager.OnWalk -= Walk;
        PlayerMoveManager.OnRun -= Run;
        PlayerMoveManager.OnJump -= Jump;
    }

    void Update () {
        ///For Multiplayer
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;
        // Clears Jump once the move state leaves Jumping, because no event resets it.
        if (GetComponent<PlayerMoveManager>().characterState.playerState != PlayerState.Jumping) {
            animator.SetBool("Jump", false);
        }

        // Eases Speed toward 0, 2 or 4 with a 0.1s damping time.
        animator.SetFloat("Speed", speed, 0.1f, Time.deltaTime);
	}

    void Idle() {
        ///For Multiplayer
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;
        animator.SetBool("Grounded", true);
        speed = 0;
    }

    void Fall() {
        ///For Multiplayer
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;
        animator.SetBool("Grounded", false);
    }

    void Walk() {
        ///For Multiplayer
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;
        animator.SetBool("Grounded", true);
        speed = 2;
    }

    void Run() {
        ///For Multiplayer
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;
        animator.SetBool("Grounded", true);
        speed = 4;
    }

    void Jump() {
        ///For Multiplayer
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;
        animator.SetBool("Jump", true);
    }
}

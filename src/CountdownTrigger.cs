using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// Starts a countdown while a Player-tagged collider stays inside the trigger and cancels it when
/// that collider leaves.
/// </summary>
public class CountdownTrigger : MonoBehaviour
{

    //Trigger Activation Script
    //When Player Walks in,
    //Start Countdown, if player leaves, then countdown stops
    //If Countdown runs to 0, Player wins game
    private UIRefrences uIRefrences;
    private Coroutine timer;
    private bool isRunning = false;

    //Callbacks
    public UnityEvent OnTimerComplete;
    public UnityEvent LeftBeforeComplete;
    public UnityEvent LeftTrigger;

    //Reference for UI Interactable 
    public bool isForUI;

    private void Start() {
        uIRefrences = FindObjectOfType<UIRefrences>();
    }
    private void OnTriggerEnter(Collider other) {
        // isRunning stops a second entry from starting a second coroutine.
        if(other.CompareTag("Player") && !isRunning){
            timer = StartCoroutine(countdown());
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.CompareTag("Player")){
            // Fires on every Player exit, whether or not a countdown was running.
            LeftTrigger?.Invoke();
        }
        if(other.CompareTag("Player") && isRunning){
            isRunning = false;
            StopCoroutine(timer);
            LeftBeforeComplete?.Invoke();
            //Set UI INACTIVE
            uIRefrences.countdown.gameObject.SetActive(false);
        }
    }
    IEnumerator countdown(){
        
        float currentCountdownTime = GlobalRefrences.connectCountdown;
        isRunning = true;
        // The first display appears one second after entry, already one lower; with 10 the text
        // shows 9 and ends at 0.
        while(currentCountdownTime > 0){
            yield return new WaitForSeconds(1f);
            currentCountdownTime--;
            uIRefrences.countdown.gameObject.SetActive(true);
            uIRefrences.countdown.text = "Remaining : " + currentCountdownTime.ToString();
        }
        //Trigger Dialouge and disable Player Movement
        if(currentCountdownTime <= 0){
            //Set UI INACTIVE
            uIRefrences.countdown.gameObject.SetActive(false);
            isRunning = false;
            OnTimerComplete?.Invoke();
            //isForUI switches on to not say player wins , and instead switch to UI state
            if(isForUI)GlobalRefrences.isInteractableUIEnabled = true;
        }
    }
}

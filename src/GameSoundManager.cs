/*
 * Keeps the ambient and additive sound state machines matched to the sound zone around the
 * player's camera. Each player update event lets the additive machine check its state, finds the
 * zone at the camera position, and sends that zone's state to both machines. In the editor,
 * OnValidate sends the inspector-chosen state instead.
 */
using UnityEngine;

public class GameSoundManager : MonoBehaviour {

    [Header("Ambient")]
    public SoundStateMachine AmbientStateMachine;
    [Header("Additive")]
    public SoundStateMachine AdditiveStateMachine;

    [SerializeField] private AmbientSoundState _nextState;

    public void OnEnable() {
        PlayerStats.OnPlayerUpdate += PlayerUpdate;
    }

    public void OnDisable() {
        PlayerStats.OnPlayerUpdate -= PlayerUpdate;
    }

    public void Start() {
        Initialize();
    }
		
	void OnValidate () {
		SetState(_nextState);
	}
	
    public void Initialize() {
        AmbientStateMachine.InitializeStateMachine();
        AdditiveStateMachine.InitializeStateMachine();
    }

    public void SetState(AmbientSoundState nextState) {

		// The null checks let OnValidate call this in the editor while a machine field is still
		// unassigned.
		if(AmbientStateMachine != null) {
			AmbientStateMachine.SetState(nextState);
		}
	
		if(AdditiveStateMachine != null) {
           	AdditiveStateMachine.SetState(nextState);
        }
	}

    public void PlayerUpdate() {
        AdditiveStateMachine.CheckState();
        SoundZone zone = SoundZoneManager.Instance.GetZone(GALMEZA.Game.Person.PersonInput.Instance._controller._firstPersonCamera._cameraTransform.position);
        // Outside any zone, both machines keep their current state.
        if(zone == null) {
           return; 
        }

        SetState(zone.state);
    }
}

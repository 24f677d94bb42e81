/*
 * Drives ambient audio with a finite state machine whose states each play one fading audio event.
 * Two AudioSources are swapped between ActiveAudioSource and LastAudioSource, so an outgoing sound
 * can fade on one source while the next plays on the other. InitializeStateMachine must run first,
 * because SetState and CheckState return early while the machine is null.
 */
using System;
using UnityEngine;

[Serializable]
public class PairStateSound
{
	public AmbientSoundState state;

	public GALMEZA.Reusable.Scriptable.FadingAudioEvent AudioEvent;
}

[Serializable]
public class PairAwalibleStateSound
{
	public GALMEZA.Reusable.Scriptable.SimpleAudioEvent ContiniousAudio;

	public AmbientSoundState[] AwalibleStates;
}

public class GameSoundState : FSMState<SoundStateMachine, AmbientSoundState>
{
	public GALMEZA.Reusable.Scriptable.FadingAudioEvent AudioEvent;

	public AmbientSoundState _state;

	public UnityEngine.AudioSource AudioSource;

	public override AmbientSoundState StateID => _state;

	/// <summary>
	/// The state ID and audio event are copied from the serialized pair. The AudioSource is
	/// assigned later by SetState.
	/// </summary>
	public GameSoundState(PairStateSound pair)
	{
		_state = pair.state;
		AudioEvent = pair.AudioEvent;
	}

	public override bool IsActive()
	{
		return AudioSource != null && AudioSource.isPlaying;
	}

	/// <summary>
	/// Starting at volume 0 and fading to a random volume from the event's range gives a fade-in.
	/// States without an audio event stay silent.
	/// </summary>
	public override void Enter()
	{
		if (!AudioEvent)
		{
			return;
		}
		AudioEvent.Play(AudioSource);
		AudioSource.volume = 0f;
		AudioEvent.Fade(AudioEvent.Volume.GetRandomValue(), AudioSource, Entity);
	}

	/// <summary>
	/// The sources are swapped as in SetState, and this state's source fades to zero.
	/// </summary>
	public override void Exit()
	{
		if (AudioSource)
		{
			Entity.ActiveAudioSource = Entity.LastAudioSource;
			Entity.LastAudioSource = AudioSource;
		}
		if (AudioEvent)
		{
			AudioEvent.Fade(0f, AudioSource, Entity);
		}
	}
}

public class SoundStateMachine : MonoBehaviour
{
	public AudioSource ActiveAudioSource;

	public AudioSource LastAudioSource;

	[SerializeField]
	private PairStateSound[] possibleStates;

	private FiniteStateMachine<SoundStateMachine, AmbientSoundState> finiteStateMachine;

	/// <summary>
	/// This is the range for the random pause, in seconds, before a finished ambient clip replays.
	/// It starts at 2.
	/// </summary>
	public GALMEZA.Reusable.RangedFloatValue delay = new GALMEZA.Reusable.RangedFloatValue(2f, 5f, 2f);

	public float setTime;

	public void InitializeStateMachine()
	{
		finiteStateMachine = new FiniteStateMachine<SoundStateMachine, AmbientSoundState>(this);
		foreach (PairStateSound pair in possibleStates)
		{
			finiteStateMachine.RegisterState(new GameSoundState(pair));
		}
	}

	/// <summary>
	/// Once the current clip has stopped and more than delay.CurrentValue seconds have passed since
	/// setTime, the clip restarts and a new pause is drawn. Example: with setTime 10 and delay 3,
	/// replay can happen from time 13.01.
	/// </summary>
	public void CheckState()
	{
		if (finiteStateMachine != null && finiteStateMachine.CurrentState != null && !finiteStateMachine.CurrentState.IsActive() && Time.time - setTime > delay.CurrentValue)
		{
			setTime = Time.time;
			delay.CurrentValue = delay.GetRandomValue();
			finiteStateMachine.CurrentState.Enter();
		}
	}

	/// <summary>
	/// Requesting the current state does nothing. Otherwise the old state's source becomes
	/// LastAudioSource, and the target state receives ActiveAudioSource before ChangeState runs.
	/// </summary>
	public void SetState(AmbientSoundState state)
	{
		if (finiteStateMachine == null)
		{
			return;
		}
		if (finiteStateMachine.CurrentState != null)
		{
			if (state == finiteStateMachine.GetCurrentState())
			{
				return;
			}
			GameSoundState gameSoundState = finiteStateMachine.CurrentState as GameSoundState;
			if (gameSoundState != null && gameSoundState.AudioSource)
			{
				ActiveAudioSource = LastAudioSource;
				LastAudioSource = gameSoundState.AudioSource;
			}
		}
		(finiteStateMachine[state] as GameSoundState).AudioSource = ActiveAudioSource;
		finiteStateMachine.ChangeState(state);
	}
}

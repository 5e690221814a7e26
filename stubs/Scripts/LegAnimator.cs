// Stand-in for an outside leg-animation package's LegAnimator (not that package's code): makes the motion-group and "LocomotionSystem" animation states, blends each group's motions by speed, and counts footsteps from the distance walked.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LegAnimator : MonoBehaviour
{
    [Serializable]
    public class Motion
    {
        public AnimationClip clip;
        public string motionGroup = "locomotion";
        public float speed;   // ground speed the clip shows, units per second
    }

    [Serializable]
    public class LegStep
    {
        public int stepNr;
    }

    public const string LocomotionSystem = "LocomotionSystem";

    public bool startAutomatically;
    public Motion[] motions = new Motion[0];
    public float stepLength = 0.7f;   // distance covered per footstep (legs take turns)

    LegStep[] states = new LegStep[0];
    List<string> groups = new List<string>();
    Vector3 lastPosition;
    float travelled;
    int nextLeg;
    bool running;

    public LegController.Leg[] legs
    {
        get
        {
            LegController lc = GetComponent<LegController>();
            return lc != null && lc.legs != null ? lc.legs : new LegController.Leg[0];
        }
    }

    public LegStep[] legStates
    {
        get
        {
            int n = legs.Length;
            if (states.Length != n)
            {
                LegStep[] s = new LegStep[n];
                for (int i = 0; i < n; i++) s[i] = i < states.Length ? states[i] : new LegStep();
                states = s;
            }
            return states;
        }
    }

    void Awake() { MakeStates(); }

    void Start()
    {
        MakeStates();
        lastPosition = transform.position;
    }

    // One state per motion group (carrying the group's first clip) plus the "LocomotionSystem" state;
    // the motions' own clips are added too, so their weights can be set.
    void MakeStates()
    {
        Animation anim = GetComponent<Animation>();
        if (anim == null) return;
        foreach (Motion m in motions)
        {
            if (m == null || m.clip == null) continue;
            if (anim[m.clip.name] == null) anim.AddClip(m.clip, m.clip.name);
            if (string.IsNullOrEmpty(m.motionGroup)) continue;
            if (!groups.Contains(m.motionGroup)) groups.Add(m.motionGroup);
            if (anim[m.motionGroup] != null) continue;
            anim.AddClip(m.clip, m.motionGroup);
            anim[m.motionGroup].wrapMode = WrapMode.Loop;
        }
        if (anim[LocomotionSystem] == null)
        {
            AnimationClip c = new AnimationClip();
            c.name = LocomotionSystem;
            anim.AddClip(c, LocomotionSystem);
        }
    }

    void Begin()
    {
        running = true;
        lastPosition = transform.position;
        Animation anim = GetComponent<Animation>();
        if (anim == null) return;
        anim[LocomotionSystem].weight = 1;
        for (int i = 0; i < groups.Count; i++)
        {
            anim[groups[i]].enabled = true;
            anim[groups[i]].weight = i == 0 ? 1 : 0;
        }
    }

    void LateUpdate()
    {
        if (!running)
        {
            if (!startAutomatically) return;
            Begin();
        }
        Vector3 move = transform.position - lastPosition;
        lastPosition = transform.position;
        move.y = 0;
        float dist = move.magnitude;
        if (dist > 5 * stepLength) dist = 0;   // a teleport, not a walk
        BlendMotions(Time.deltaTime > 0 ? dist / Time.deltaTime : 0);
        CountSteps(dist);
    }

    // Each group's weight (set by the game on the group's state) goes to the group's motions,
    // split between the two whose speeds bracket the current ground speed.
    void BlendMotions(float speed)
    {
        Animation anim = GetComponent<Animation>();
        if (anim == null) return;
        foreach (string g in groups)
        {
            float groupWeight = anim[g].weight;
            Motion below = null, above = null;
            foreach (Motion m in motions)
            {
                if (m == null || m.clip == null || m.motionGroup != g) continue;
                if (m.speed <= speed && (below == null || m.speed > below.speed)) below = m;
                if (m.speed > speed && (above == null || m.speed < above.speed)) above = m;
            }
            float t = below == null ? 1 : above == null ? 0 : (speed - below.speed) / (above.speed - below.speed);
            foreach (Motion m in motions)
            {
                if (m == null || m.clip == null || m.motionGroup != g) continue;
                float w = m == below ? 1 - t : m == above ? t : 0;
                AnimationState s = anim[m.clip.name];
                s.weight = groupWeight * w;
                s.enabled = s.weight > 0.001f;
                s.wrapMode = WrapMode.Loop;
                s.speed = m.speed > 0 ? speed / m.speed : 1;
            }
        }
    }

    // Legs strike in turn, one per stepLength of ground covered while grounded; at most one a frame,
    // so each leg's stepNr grows by exactly 1 per step.
    void CountSteps(float dist)
    {
        LegStep[] s = legStates;
        CharacterController cc = GetComponent<CharacterController>();
        if (s.Length == 0 || stepLength <= 0 || (cc != null && !cc.isGrounded)) return;
        travelled += dist;
        if (travelled < stepLength) return;
        travelled = Mathf.Min(travelled - stepLength, stepLength);
        nextLeg %= s.Length;
        s[nextLeg].stepNr++;
        nextLeg++;
        BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
    }
}

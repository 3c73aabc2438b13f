/*
 * Caches the parent Ball in Awake; Start and Update are empty.
 */
using UnityEngine;

public class BallCollisionListener : MonoBehaviour {
    Ball ball;
    void Awake() {
        ball = GetComponentInParent<Ball>();
    }

    void Start() {
    }

    void Update() {
    }
}

using UnityEngine;

/// <summary>
/// Shared static state, so all callers feed one averaging window; call at most once per frame for a
/// steady rate.
/// </summary>
public static class AccelerometerUtils {
    const int MAX_SAMPLES = 15;

    static Vector3 runningAverage = Vector3.zero;
    static Vector3[] samples;
    static int lastSampleIndex = 0;
    static int numAvailableSamples = 0;

    // Get low-pass filtered acceleration
    public static Vector3 GetSmoothedAcceleration() {
        var curOriginalAcceleration = Input.acceleration;

        // The buffer starts as zeros, so subtracting an empty slot does not change the running
        // sum.
        if (numAvailableSamples == 0) {
            // First sample ever, create the empty sample buffer
            samples = new Vector3[MAX_SAMPLES];
        }

        // Update the running average without loops
        runningAverage += curOriginalAcceleration - samples[lastSampleIndex];

        // Add next sample
        samples[lastSampleIndex++] = curOriginalAcceleration;
        // Update size of the part we already have filled
        if (lastSampleIndex > numAvailableSamples) {
            // Divisor grows 1..15 during warm-up, so early results average only real samples.
            numAvailableSamples = lastSampleIndex;
        }
        // Close the circle
        lastSampleIndex %= MAX_SAMPLES;

        // Calculate final result from the running average
        return runningAverage / numAvailableSamples;
    }
}

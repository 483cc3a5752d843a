/*
 * Builds per-frame tweens for Unity objects (position, scale, rotation, sprite frames, counters
 * and colour or alpha) and registers each with the current scene's AnimationManager. Most
 * factories first check that a SceneManager instance, its current scene and that scene's
 * AnimationManager exist, and return null otherwise. Each one then captures start values and a
 * running timer in local variables that its onUpdate closure advances by the frame delta dt. The
 * AnimationBehavior is either Once, usually with a duration, or Loop. Some factories add onEnd or
 * onTerminate callbacks that set a final state. The behavior is returned so the caller can keep a
 * handle to it.
 */
using Assets.Scripts.SceneManaging;
using PRIRORA.Animation;
using PRIRORA.Animation.Interpolation;
using PRIRORA.Audio;
using System;
using UnityEngine;


/// <summary>
/// Closures hold their captured locals (timer, index, velocity) for as long as the behavior lives,
/// so each call gets independent state. Reusing a returned behavior does not reset those values.
/// </summary>
public static class AnimationLib
{
    #region PARTICLE ANIMATIONS

    /// <summary>
    /// Starts a looping alpha flicker on every SVGRenderer found under rootObj, each with its own
    /// random speed between minSpeed and maxSpeed.
    /// </summary>
    public static void AddSparkleAnimations(GameObject rootObj, float minSpeed = 1f, float maxSpeed = 3f)
    {
        // Both guards return early so the loop below only runs when FlickerColorAlpha can register
        // its behaviors; rootObj is checked last, after the scene lookup.
        if (SceneManager.Instance == null)
            return;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || rootObj == null)
            return;
        // GetComponentsInChildren also returns a renderer on rootObj itself, and by default skips
        // inactive children. The behaviors created below are discarded, so the caller gets no
        // handle to stop them.
        SVGImporter.SVGRenderer[] particleScripts = rootObj.GetComponentsInChildren<SVGImporter.SVGRenderer>();
        if (particleScripts != null)
        {
            // A speed is drawn per renderer, so neighbouring sparkles drift out of phase; for
            // example, speeds 1 and 3 give flicker periods of about 3.14 and 1.05 seconds.
            for (int i = 0; i < particleScripts.Length; i++)
                AnimationLib.FlickerColorAlpha(particleScripts[i], UnityEngine.Random.Range(minSpeed, maxSpeed));
        }
    }
    #endregion

    #region LINEAR ANIMATIONS (WORLD POSITION)
    /// <summary>
    /// Moves obj in world space from its current position to destination over durationInSeconds.
    /// With isLooping it restarts from the captured start each time the timer passes the duration.
    /// </summary>
    public static AnimationBehavior LerpWorldPosGameObject(GameObject obj, Vector3 destination, float durationInSeconds, bool isLooping = false)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        // The start point is read once at creation, so later moves of obj by other code are
        // overwritten by the lerp.
        Vector3 from = obj.transform.position;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;

        AnimationBehavior ab;
        if (!isLooping)
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        else
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        // Duration is set even for the Loop type; the closure below uses its own copy for the lerp
        // ratio.
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;
            // Vector3.Lerp clamps t to 0..1, so once timer passes duration the object holds at
            // destination. For example, with duration 2 and timer 2.1 it stays at `to`. A zero
            // duration makes the ratio infinite, which also clamps to `to`.
            obj.transform.position = Vector3.Lerp(from, to, timer / duration);
            // The reset happens after the position write, so the frame that crosses the duration
            // shows `to`. The next frame jumps back near `from`, because there is no return leg.
            if (isLooping == true && timer > duration)
                timer = 0;
        });
        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Loops forever, moving obj back and forth between two world positions. speedFactor 1 gives
    /// one full there-and-back cycle every 2 seconds.
    /// </summary>
    public static AnimationBehavior PingPongWorldPosGameObject(GameObject obj, Vector3 firstPoint, Vector3 secondPoint, float speedFactor = 1)
    {
        // Similar to PingPongLocalPosGameObject, but using world position
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            // speedFactor scales time, so 2 halves the cycle to 1 second and a negative value runs
            // the timer backwards. With a negative value the wrap below never triggers.
            timer += dt * speedFactor;
            // Mathf.PingPong(t, 1) has period 2, so subtracting 2 leaves the output unchanged. It
            // only keeps the float from growing without bound during long runs.
            if (timer > 2f)
                timer -= 2f;
            // PingPong climbs from 0 to 1 while timer goes from 0 to 1, then falls back to 0 by
            // timer 2. For example, timer 1.5 gives t 0.5, the midpoint on the way back.
            obj.transform.position = Vector3.Lerp(firstPoint, secondPoint, Mathf.PingPong(timer, 1));
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Same endless back-and-forth as the world-space version, but it writes localPosition, so both
    /// points are relative to obj's parent.
    /// </summary>
    public static AnimationBehavior PingPongLocalPosGameObject(GameObject obj, Vector3 firstPoint, Vector3 secondPoint, float speedFactor = 1.0f)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt * speedFactor;
            if (timer > 2f)
                timer -= 2f;
            // The lerp ratio follows the same 0-to-1-to-0 curve over two units of scaled time
            // described above.
            obj.transform.localPosition = Vector3.Lerp(firstPoint, secondPoint, Mathf.PingPong(timer, 1));
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Endless pulse of localScale between two scale vectors. Unlike the position versions, it
    /// returns null when obj is null.
    /// </summary>
    public static AnimationBehavior PingPongLocalScaleGameObject(GameObject obj, Vector3 firstPoint, Vector3 secondPoint, float speedFactor = 1.0f)
    {
        if (SceneManager.Instance == null || obj == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt * speedFactor;
            if (timer > 2f)
                timer -= 2f;
            // For example, scales (1,1,1) and (1.2,1.2,1.2) at timer 0.25 give t 0.25 and a scale
            // of about (1.05,1.05,1.05).
            obj.transform.localScale = Vector3.Lerp(firstPoint, secondPoint, Mathf.PingPong(timer, 1));
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Interpolates Euler angles between two vectors and applies them as localRotation. It is
    /// registered as Once with a fixed one-second duration, and speedFactor does not change that
    /// duration.
    /// </summary>
    public static AnimationBehavior PingPongRotationGameObject(GameObject obj, Vector3 firstPoint, Vector3 secondPoint, float speedFactor = 1.0f)
    {
        if (SceneManager.Instance == null || obj == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        float timer = 0f;

        // The Once type with duration 1 means the swing is bounded by the behavior's lifetime
        // rather than running forever like the other ping-pongs here.
        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = 1f;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt * speedFactor;
            if (timer > 2f)
                timer -= 2f;
            // The lerp runs on Euler vectors before conversion, so (0,0,-10) to (0,0,10) swings
            // smoothly through 0. With speedFactor 1 and a one-second duration, t climbs from 0
            // toward 1 and never comes back down.
            obj.transform.localRotation = Quaternion.Euler(Vector3.Lerp(firstPoint, secondPoint, Mathf.PingPong(timer, 1)));
        });
        // On end the rotation is set to identity, not to the rotation obj had before the call.
        ab.onEnd = new AnimationBehavior.Action(() => { obj.transform.localRotation = Quaternion.Euler(Vector3.zero); });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }

    #endregion

    #region SMOOTHDAMP ANIMATIONS (WORLD POSITION)
    /// <summary>
    /// Eases obj toward a world destination with Vector3.SmoothDamp. durationInSeconds is the
    /// smooth time, so the real travel time is only roughly that. The Loop behavior stops itself on
    /// arrival instead of by duration.
    /// </summary>
    public static AnimationBehavior SmoothDampWorldPosGameObject(GameObject obj, Vector3 destination, float durationInSeconds)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        Vector3 to = destination;
        // SmoothDamp needs its velocity carried between calls; capturing it here keeps it across
        // frames for this one animation.
        Vector3 velocity = Vector3.zero;
        float duration = durationInSeconds;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            // maxSpeed is infinite so only smooth time limits motion, and dt is passed explicitly
            // so the step follows the animation system's delta rather than Time.deltaTime.
            obj.transform.position = Vector3.SmoothDamp(obj.transform.position, to, ref velocity, duration, float.PositiveInfinity, dt);
            var distance = to - obj.transform.position;
            // Casting to int truncates toward zero, so the test passes once every axis is within 1
            // unit of the target. For example, a remaining distance of (0.9, -0.5, 0) counts as
            // arrived, and the object stops short of the exact destination.
            if ((int)distance.x == 0 && (int)distance.y == 0 && (int)distance.z == 0)
                ab.Finish(false);
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    #endregion

    #region LERP ANIMATIONS (LOCAL POSITION)
    /// <summary>
    /// Linear move of localPosition from its value at call time to destination over
    /// durationInSeconds, once.
    /// </summary>
    public static AnimationBehavior LerpLocalPosGameObject(GameObject obj, Vector3 destination, float durationInSeconds)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        Vector3 from = obj.transform.localPosition;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;
            // The ratio is clamped by Lerp, so any overshoot of timer leaves the object exactly at
            // destination.
            obj.transform.localPosition = Vector3.Lerp(from, to, timer / duration);
        });
        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Loops forever between the starting localPosition and destination. Each leg takes
    /// durationInSeconds, and the direction flips at the end of each leg.
    /// </summary>
    public static AnimationBehavior PingPongLerpLocalPosGameObject(GameObject obj, Vector3 destination, float durationInSeconds)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        Vector3 from = obj.transform.localPosition;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.duration = duration;
        // index 0 means heading toward destination and 1 means heading back toward the start.
        int index = 0;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;

            if (index == 0)
                obj.transform.localPosition = Vector3.Lerp(from, to, timer / duration);
            else
                obj.transform.localPosition = Vector3.Lerp(to, from, timer / duration);
            // The check runs after the write, so the crossing frame lands exactly on the leg's end
            // (Lerp clamps). The next frame starts the opposite leg from 0, and any time past
            // duration is dropped.
            if (timer >= duration)
            {
                if (index == 0)
                    index = 1;
                else
                    index = 0;
                timer = 0;
            }
        });
        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// One-shot linear change of localScale from its value at call time to destination over
    /// durationInSeconds.
    /// </summary>
    public static AnimationBehavior LerpLocalScaleGameObject(GameObject obj, Vector3 destination, float durationInSeconds)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        Vector3 from = obj.transform.localScale;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;
            obj.transform.localScale = Vector3.Lerp(from, to, timer / duration);
        });
        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Endless scale pulse that alternates legs of durationInSeconds between the starting
    /// localScale and destination, using the same index and timer scheme as the position version.
    /// </summary>
    public static AnimationBehavior PingPongLerpLocalScaleGameObject(GameObject obj, Vector3 destination, float durationInSeconds)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        Vector3 from = obj.transform.localScale;
        Vector3 to = destination;
        float duration = durationInSeconds;
        float timer = 0;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        ab.duration = duration;
        int index = 0;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;

            if (index == 0)
                obj.transform.localScale = Vector3.Lerp(from, to, timer / duration);
            else
                obj.transform.localScale = Vector3.Lerp(to, from, timer / duration);
            // For example, with duration 0.5 and frames of 0.2, the third frame reaches timer 0.6,
            // shows the clamped end scale, then flips index. The extra 0.1 second is discarded by
            // the reset.
            if (timer >= duration)
            {
                if (index == 0)
                    index = 1;
                else
                    index = 0;
                timer = 0;
            }
        });
        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    #endregion

    #region SPRITE TEXTURE CHANGE ANIMATIONS
    /// <summary>
    /// Steps rend through sprites every timeToChange seconds on the given scene instead of the
    /// current one. The first sprite is shown at once. This overload wraps back to frame 0 even
    /// when not looping.
    /// </summary>
    public static AnimationBehavior SpriteChangeAnim(SpriteRenderer rend, Sprite[] sprites, float timeToChange, bool isLooping, Scene toAdd)
    {
        // No SceneManager or AnimationManager check is made here; only the renderer and sprite
        // array are validated.
        if (rend == null || sprites == null || sprites.Length < 1)
            return null;

        rend.sprite = sprites[0];
        int spriteIndex = 0;
        float timer = 0f;

        AnimationBehavior ab = null;
        if (isLooping)
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            // A non-looping run lasts one interval per sprite. For example, 4 sprites at 0.1
            // seconds gives 0.4 seconds, enough to reach the last frame.
            ab.duration = sprites.Length * timeToChange;
        }
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;


            // At most one frame advances per update. Subtracting timeToChange instead of zeroing
            // keeps leftover time, so a long frame can be followed by quick catch-up steps.
            if (timer >= timeToChange)
            {
                spriteIndex++;
                if (spriteIndex == sprites.Length)
                    spriteIndex = 0;
                rend.sprite = sprites[spriteIndex];
                timer -= timeToChange;
            }
        });

        // toAdd is used directly; a null scene or manager is not guarded here.
        toAdd.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Same frame stepping as the overload above, but it registers on the current scene. When not
    /// looping, it holds the last sprite instead of wrapping.
    /// </summary>
    public static AnimationBehavior SpriteChangeAnim(SpriteRenderer rend, Sprite[] sprites, float timeToChange, bool isLooping)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || rend == null || sprites == null || sprites.Length < 1)
            return null;

        rend.sprite = sprites[0];
        int spriteIndex = 0;
        float timer = 0f;

        AnimationBehavior ab = null;
        if (isLooping)
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = sprites.Length * timeToChange;
        }
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;


            if (timer >= timeToChange)
            {
                spriteIndex++;
                if (spriteIndex == sprites.Length)
                    spriteIndex = isLooping ? 0 : sprites.Length - 1;
                rend.sprite = sprites[spriteIndex];
                timer -= timeToChange;
            }
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Plays sprites forward, then backward, repeatedly. frameCount 0 makes it loop forever; any
    /// other value runs for frameCount intervals of timeToChange.
    /// </summary>
    public static AnimationBehavior SpriteChangeAnim_ProceedBackwards(SpriteRenderer rend, Sprite[] sprites, float timeToChange, int frameCount)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || rend == null || sprites == null || sprites.Length < 1)
            return null;

        rend.sprite = sprites[0];
        int spriteIndex = 0;
        float timer = 0f;

        // Direction flag shared across frames; the turnarounds below flip it.
        bool isForward = true;

        AnimationBehavior ab = null;
        if (frameCount == 0)
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = frameCount * timeToChange;
        }
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;


            if (timer >= timeToChange)
            {
                if (isForward)
                {
                    spriteIndex++;
                    // At the top the index is clamped back to the last sprite, so that sprite is
                    // shown for two intervals in a row. With 3 sprites the sequence is 0, 1, 2, 2,
                    // 1, 0, 1, 2, 2, ...
                    if (spriteIndex == sprites.Length)
                    {
                        spriteIndex = sprites.Length - 1;
                        isForward = false;
                    }
                }
                else
                {
                    spriteIndex--;
                    if (spriteIndex < 0)
                    {
                        // At the bottom it jumps straight to 1, so sprite 0 is shown once per
                        // cycle rather than twice.
                        spriteIndex = 1;
                        isForward = true;
                    }
                }

                // With a single sprite the turnaround sets the index to 1, which is out of range;
                // this check skips the assignment instead of indexing past the array.
                if (spriteIndex >= 0 && spriteIndex < sprites.Length)
                    rend.sprite = sprites[spriteIndex];
                
                timer -= timeToChange;
            }
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    #endregion

    #region 2D ROTATION ANIMATIONS
    /// <summary>
    /// Endless rotation: float.MaxValue is passed only to fill the parameter, because the looping
    /// path never sets a duration.
    /// </summary>
    public static AnimationBehavior Rotate2DGameObject(GameObject obj, float speedAndDirection)
    {
        return Rotate2DGameObject(obj, speedAndDirection, float.MaxValue, true);
    }
    /// <summary>
    /// Timed rotation for duration seconds, registered as Once.
    /// </summary>
    public static AnimationBehavior Rotate2DGameObject(GameObject obj, float speedAndDirection, float duration)
    {
        return Rotate2DGameObject(obj, speedAndDirection, duration, false);
    }
    /// <summary>
    /// Spins obj about its local z axis at speedAndDirection degrees per second. Looping ignores
    /// duration.
    /// </summary>
    public static AnimationBehavior Rotate2DGameObject(GameObject obj, float speedAndDirection, float duration, bool isLooping)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        AnimationBehavior ab = null;
        if (isLooping)
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            // The sign is flipped, so a positive value turns clockwise as seen by a camera looking
            // down +z. For example, 90 with dt 0.5 rotates by -45 degrees around z.
            obj.transform.Rotate(0f, 0f, (-speedAndDirection) * dt);
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Orbits obj around a world-space point about Vector3.forward. RotateAround changes both its
    /// position and its rotation each frame.
    /// </summary>
    public static AnimationBehavior Rotate2DGameObject_AroundAPoint(GameObject obj, Vector3 rotPoint, float speedAndDirection, float duration, bool isLooping)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null)
            return null;

        AnimationBehavior ab = null;
        if (isLooping)
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            // Uses the same negated sign as Rotate2DGameObject, so positive speeds orbit clockwise
            // on screen.
            obj.transform.RotateAround(rotPoint, Vector3.forward, (-speedAndDirection) * dt);
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    #endregion

    #region RELATED TO UI ANIMATIONS
    /// <summary>
    /// Counts a TextMesh from source to destination over duration seconds, writing whole numbers
    /// each frame.
    /// </summary>
    public static AnimationBehavior CountAnimation(TextMesh tMesh, int source, int destination, float duration = 1f)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || tMesh == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;
            int num = 0;
            // Rounding away from the start makes the first frame move at once and lands exactly on
            // the target. For example, 0 to 10 at ratio 0.05 gives 0.5, ceiled to 1. Counting 10
            // down to 0 floors 9.5 to 9. Equal values take the floor path and show that value.
            if (source < destination)
                num = Mathf.CeilToInt(Mathf.Lerp(source, destination, timer / duration));
            else
                num = Mathf.FloorToInt(Mathf.Lerp(source, destination, timer / duration));

            tMesh.text = num.ToString();

        });
        // Both end and terminate write the exact target, so the label shows destination however
        // the animation stops.
        ab.onEnd = new AnimationBehavior.Action(() => { tMesh.text = destination.ToString(); });
        ab.onTerminate = new AnimationBehavior.Action(() => { tMesh.text = destination.ToString(); });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    #endregion

    #region ALPHA COLOR CHANGE ANIMATIONS
    /// <summary>
    /// Despite its name, it interpolates only the red, green and blue channels of the text colour
    /// over duration seconds.
    /// </summary>
    public static AnimationBehavior LerpAlphaColorChange(TextMesh tMesh, Color source, Color destination, float duration)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || tMesh == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;

            float ratio = timer / duration;
            float r = Mathf.Lerp(source.r, destination.r, ratio);
            float g = Mathf.Lerp(source.g, destination.g, ratio);
            float b = Mathf.Lerp(source.b, destination.b, ratio);
            
            // The three-argument Color constructor sets alpha to 1, so the text is fully opaque
            // each frame whatever the alpha of source, destination or the current colour.
            tMesh.color = new Color(r, g, b);
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Same RGB-only interpolation for a SpriteRenderer; the sprite's alpha is likewise forced to 1
    /// every frame.
    /// </summary>
    public static AnimationBehavior LerpAlphaColorChange(SpriteRenderer sRend, Color source, Color destination, float duration)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || sRend == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;

            float ratio = timer / duration;
            float r = Mathf.Lerp(source.r, destination.r, ratio);
            float g = Mathf.Lerp(source.g, destination.g, ratio);
            float b = Mathf.Lerp(source.b, destination.b, ratio);

            sRend.color = new Color(r, g, b);
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Fades only the sprite's alpha from source to destination over duration, keeping whatever RGB
    /// the renderer has each frame.
    /// </summary>
    public static AnimationBehavior LerpAlphaColorChange(SpriteRenderer sRend, float source, float destination, float duration)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || sRend == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;
            // The current colour is read every frame, so RGB changes made by other code during the
            // fade are kept; only .a is overwritten.
            Color col = sRend.color;
            col.a = Mathf.Lerp(source, destination, timer / duration);
            sRend.color = col;
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Alpha-only fade for an SVGRenderer, built the same way as the SpriteRenderer version.
    /// </summary>
    public static AnimationBehavior LerpAlphaColorChange(SVGImporter.SVGRenderer sRend, float source, float destination, float duration)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || sRend == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;
            Color col = sRend.color;
            col.a = Mathf.Lerp(source, destination, timer / duration);
            sRend.color = col;
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Alpha-only fade for a TextMesh. The parameter name sRend refers to the text mesh here.
    /// </summary>
    public static AnimationBehavior LerpAlphaColorChange(TextMesh sRend, float source, float destination, float duration)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || sRend == null)
            return null;

        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;
            Color col = sRend.color;
            col.a = Mathf.Lerp(source, destination, timer / duration);
            sRend.color = col;
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Alpha fade that, when looping, swaps its ends after every leg, so the sprite fades back and
    /// forth forever between the two alphas.
    /// </summary>
    public static AnimationBehavior LerpAlphaColorChange(SpriteRenderer sRend, float source, float destination, float duration, bool isLooping)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || sRend == null)
            return null;

        float timer = 0f;
        AnimationBehavior ab = null;
        if (isLooping)
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            timer += dt;
            Color col = sRend.color;
            // For example, source 1, destination 0 and duration 0.5 give alpha 0.6 at timer 0.2.
            // At timer 0.5 the ends swap and the next leg fades from 0 back up to 1.
            col.a = Mathf.Lerp(source, destination, timer / duration);
            sRend.color = col;
            // Return to original state
            if (isLooping == true && timer >= duration)
            {
                // Swapping the captured parameters, rather than keeping a direction flag, is what
                // reverses the next leg. The change persists in the closure.
                float tmp = source;
                source = destination;
                destination = tmp;
                timer = 0; // Restart timer
            }
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Endless flicker of an SVGRenderer's alpha following a rectified sine. onEnd restores the
    /// starting alpha and onTerminate sets the colour to plain white.
    /// </summary>
    public static AnimationBehavior FlickerColorAlpha(SVGImporter.SVGRenderer sRend, float speed = 7f)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || sRend == null)
            return null;

        // Captured before the first update because onUpdate overwrites alpha from the very first
        // frame.
        float initialAlpha = sRend.color.a; // save original alpha value
        float timer = 0f;

        AnimationBehavior ab = null;

        ab = new AnimationBehavior(AnimationBehavior.Type.Loop);

        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            // speed scales the sine's argument, so one bright-dark-bright cycle of |sin| takes
            // pi/speed seconds. The default 7 gives about 0.45 seconds.
            timer += dt * speed;
            // The null checks inside the closures cover a renderer destroyed while the behavior is
            // still registered; Unity's overloaded == makes destroyed objects compare equal to
            // null.
            if (sRend != null)
            {
                Color col = sRend.color;
                // Abs folds the negative half of the sine, so alpha stays within 0..1 and touches
                // 0 twice per 2*pi of timer.
                col.a = Mathf.Abs(Mathf.Sin(timer)); // set new alpha value between 0 and 1 using the sine function
                sRend.color = col;
            }
        });
        ab.onEnd = new AnimationBehavior.Action(() =>
        {
            if (sRend != null)
            {
                Color col = sRend.color;
                col.a = initialAlpha; // restore original alpha value when animation is stopped by other script, otherwise you will remain with alpha value = 0
                sRend.color = col;
            }
        });
        ab.onTerminate = new AnimationBehavior.Action(() =>
        {
            if (sRend != null)
                sRend.color = Color.white;
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Endless flicker with no duration: 0 is passed only because the looping path ignores it.
    /// </summary>
    public static AnimationBehavior FlickerColorAlpha(SpriteRenderer sRend, float speed)
    {
        return FlickerColorAlpha(sRend, speed, 0f, true);
    }
    /// <summary>
    /// Flicker limited to duration seconds, registered as Once.
    /// </summary>
    public static AnimationBehavior FlickerColorAlpha(SpriteRenderer sRend, float speed, float duration)
    {
        return FlickerColorAlpha(sRend, speed, duration, false);
    }
    /// <summary>
    /// Rectified-sine alpha flicker for a SpriteRenderer, either looping or timed. It has an onEnd
    /// that restores the starting alpha but no onTerminate handler.
    /// </summary>
    public static AnimationBehavior FlickerColorAlpha(SpriteRenderer sRend, float speed, float duration, bool isLooping)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || sRend == null)
            return null;

        float initialAlpha = sRend.color.a; // save original alpha value
        float timer = 0f;

        AnimationBehavior ab = null;
        if (isLooping)
            ab = new AnimationBehavior(AnimationBehavior.Type.Loop);
        else
        {
            ab = new AnimationBehavior(AnimationBehavior.Type.Once);
            ab.duration = duration;
        }
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            // The timer is in scaled units, not seconds, so the flicker rate depends on speed
            // while the Once duration stays in real seconds.
            timer += dt * speed;
            if (sRend != null)
            {
                Color col = sRend.color;
                col.a = Mathf.Abs(Mathf.Sin(timer)); // set new alpha value between 0 and 1 using the sine function
                sRend.color = col;
            }
        });
        ab.onEnd = new AnimationBehavior.Action(() =>
        {
            if (sRend != null)
            {
                Color col = sRend.color;
                col.a = initialAlpha; // restore original alpha value when animation is stopped by other script, otherwise you will remain with alpha value = 0
                sRend.color = col;
            }
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    /// <summary>
    /// Timed rectified-sine flicker of a TextMesh's alpha that restores the original alpha on end.
    /// There is no looping option and no onTerminate handler.
    /// </summary>
    public static AnimationBehavior FlickerColorAlpha(TextMesh tMesh, float speed, float duration)
    {
        if (SceneManager.Instance == null)
            return null;
        Scene curScene = SceneManager.Instance.CurrentScene;
        if (curScene == null || curScene.AnimationManager == null || tMesh == null)
            return null;

        float initialAlpha = tMesh.color.a; // save original alpha value
        float timer = 0f;

        AnimationBehavior ab = new AnimationBehavior(AnimationBehavior.Type.Once);
        ab.duration = duration;
        ab.onUpdate = new AnimationBehavior.Frame((float dt) =>
        {
            // With speed 10 and dt 0.016, timer rises by 0.16 per frame, giving alpha of about
            // 0.16 on the first frame and a full cycle roughly every 0.31 seconds.
            timer += dt * speed;
            if (tMesh != null)
            {
                Color col = tMesh.color;
                col.a = Mathf.Abs(Mathf.Sin(timer)); // set new alpha value between 0 and 1 using the sine function
                tMesh.color = col;
            }
        });
        ab.onEnd = new AnimationBehavior.Action(() =>
        {
            if (tMesh != null)
            {
                Color col = tMesh.color;
                col.a = initialAlpha; // restore original alpha value when animation is stopped by other script, otherwise you will remain with alpha value = 0
                tMesh.color = col;
            }
        });

        curScene.AnimationManager.AddAnimation(ab);
        return ab;
    }
    #endregion
}

/*
 * Drives the sky dragon power gauge in the combat UI: monster hits add power through
 * UpdateSkyDragonPowerAmount, which fills the gauge and sends an orb particle from the hit point
 * to the gauge button. The power amount, its maximum and the full-power flag live in
 * SkyDragonPowerManager, and this panel mirrors them in the fill image and in the button's
 * interactable state. Pooled particles mark the full and consumed states, and each one returns the
 * other to the pool. Pressing the button runs ActivateSkyDragonPower, which triggers the power,
 * makes the player jump out and resets the gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DarkTonic.MasterAudio;

public class SkyDragonPanel : Singleton<SkyDragonPanel>
{
    [SerializeField]
    Image skyDragonFill;

    [SerializeField]
    internal Button skyDragonButton;

    [SerializeField]
    PlayerBehaviour playerBehaviour;

    public GameObject testPrefab;

    public DragonPowerConfig dragonPowerConfig;
    /// <summary>
    /// At most one of these pooled particles is live at a time; each is null while returned to the
    /// pool.
    /// </summary>
    GameObject powerFullParticle;
    GameObject powerConsumeParticle;

    /// <summary>
    /// Equipped skydragon power attack
    /// </summary>
    [SerializeField]
    SkyDragonPowerType equippedSkyDragonPower = SkyDragonPowerType.TailSwipe;

    void Start()
    {
        skyDragonButton.onClick.AddListener(ActivateSkyDragonPower);

        // The player is looked up by tag at start, which replaces any serialized reference.
        playerBehaviour = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehaviour>();
    }

    /// <summary>
    /// Spawns an orb(UI particle) from the fromTransform to the skydragon image, Objects are spawned using a helper method
    /// from PoolManager called ReuseObject
    /// </summary>
    /// <param name="fromTransform">spawned orb position(2D world-space)</param>
    public void SpawnOrb(Transform fromTransform)
    {
        StartCoroutine(DelaySpawnOrb(fromTransform));
    }

    IEnumerator DelaySpawnOrb(Transform fromTransform)
    {
        var delay = dragonPowerConfig.orbParticleConfig.delay;
        // The wait uses orbParticleConfig.delay so the orb appears when the hit effect lands.
        yield return new WaitForSeconds(delay);  //Because orb should be spawnned when vfx get hit monster

        // The start point is one unit above and one unit behind the hit transform in main-camera
        // screen space; the target is the gauge button seen by the UI camera.
        Vector3 fromScreenSpace = Manager<CameraController>.Instance.MainCamera.WorldToScreenPoint(fromTransform.position + Vector3.up - fromTransform.forward);   //orb specified the position on the screen that can be located,
        Vector3 toScreenSpace = Manager<CameraController>.Instance.UICamera.WorldToScreenPoint(skyDragonButton.transform.position);

        var force = dragonPowerConfig.orbParticleConfig.force;                 //the force with which the orb explodes
        var duration = dragonPowerConfig.orbParticleConfig.duration;                //lerping speed

        // Started with the same duration as the flight, so the end orb appears at the button just
        // as the start orb arrives.
        StartCoroutine(SpawnEndOrb(duration));

        //---------------------------------------------Spawn Start Orb------------------------------------------------//

        GameObject go = Manager<PoolManager>.Instance.ReuseObject(dragonPowerConfig.orbParticleConfig.prefab);

        CombatParticleSpawnManager.PlayParticles(go);
        Singleton<ScreenSpaceManager>.Instance.MoveTowards(go.transform, fromScreenSpace, toScreenSpace, force, duration);

        yield return new WaitForSeconds(duration);

        // The start orb goes back to the pool after exactly the flight duration.
        Manager<PoolManager>.Instance.ReturnObject(go);
    }

    IEnumerator SpawnEndOrb(float delay)
    {
        yield return new WaitForSeconds(delay);
        Vector3 toScreenSpace = Manager<CameraController>.Instance.UICamera.WorldToScreenPoint(skyDragonButton.transform.position);

        //--------------------------------------------Spawn End Orb-------------------------------------------------//
        GameObject go = Manager<PoolManager>.Instance.ReuseObject(dragonPowerConfig.orbParticleConfig.endPrefab);
        // PlayParticles returns how long the effect plays, and the object is returned to the pool
        // after that time.
        var duration = CombatParticleSpawnManager.PlayParticles(go);

        Singleton<ScreenSpaceManager>.Instance.MoveTo(go.transform, toScreenSpace);

        yield return new WaitForSeconds(duration);

        Manager<PoolManager>.Instance.ReturnObject(go);
    }

    /// <summary>
    /// Increases the fill amount of the SkyDragon Gauge Image
    /// Spawns an orb from the target transform,
    /// Check if the fill is full.
    /// </summary>
    /// <param name="skyDragonGainedPower">Gained amount on each monster hit.</param>
    /// <param name="targetTransform">Transform the orb is spawned from</param>
    internal void UpdateSkyDragonPowerAmount(int skyDragonGainedPower, Transform targetTransform = null)
    {
        // Power is added, and an orb spawned, only while the amount is below the maximum; the fill
        // and full checks below run regardless.
        if (Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerAmount < Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerMaxAmount)    //for not overflow
        {
            Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerAmount += skyDragonGainedPower;
            if (targetTransform)
                SpawnOrb(targetTransform);
        }

        // The image shrinks as power grows: with 30 of 100 power, fillAmount is 1 - 0.3 = 0.7, and
        // the float cast avoids integer division.
        skyDragonFill.fillAmount = 1 - (float)Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerAmount / Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerMaxAmount;


        //Full power
        if (skyDragonButton.interactable = Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerAmount >= Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerMaxAmount)
        {
            // IsFullPower makes the full sound play once per fill, even though this runs on every
            // hit while full.
            if(!Manager<SkyDragonPowerManager>.Instance.IsFullPower)
            {
                MasterAudio.PlaySoundAndForget("skydragon_power_full");
                Manager<SkyDragonPowerManager>.Instance.IsFullPower = true;
            }
            SpawnPowerFullParticle();
        }
    }

    void SpawnPowerFullParticle()
    {
        // Clears the consume particle first so the two effects never overlap, then spawns the
        // full-power effect only if it is not already live.
        if (powerConsumeParticle != null)
        {
            Manager<PoolManager>.Instance.ReturnObject(powerConsumeParticle);
            powerConsumeParticle = null;
        }

        if (powerFullParticle == null)
        {
            Vector3 toScreenSpace = Manager<CameraController>.Instance.UICamera.WorldToScreenPoint(skyDragonButton.transform.position);
            powerFullParticle = Manager<PoolManager>.Instance.ReuseObject(dragonPowerConfig.powerFullPrefab);
            CombatParticleSpawnManager.PlayParticles(powerFullParticle);
            Singleton<ScreenSpaceManager>.Instance.MoveTo(powerFullParticle.transform, toScreenSpace);
        }
    }

    void SpawnPowerConsume()
    {
        // Mirror of SpawnPowerFullParticle: drops the full-power effect and spawns the consume
        // effect once.
        if (powerFullParticle != null)
        {
            Manager<PoolManager>.Instance.ReturnObject(powerFullParticle);
            powerFullParticle = null;
        }

        if (powerConsumeParticle == null)
        {
            Vector3 toScreenSpace = Manager<CameraController>.Instance.UICamera.WorldToScreenPoint(skyDragonButton.transform.position);
            powerConsumeParticle = Manager<PoolManager>.Instance.ReuseObject(dragonPowerConfig.powerConsumePrefab);
            CombatParticleSpawnManager.PlayParticles(powerConsumeParticle);
            Singleton<ScreenSpaceManager>.Instance.MoveTo(powerConsumeParticle.transform, toScreenSpace);
        }
    }

    void ResetSkyDragon()
    {
        Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerAmount = 0;
        skyDragonFill.fillAmount = 1;
        // With the amount at zero this disables the button unless the maximum is zero or below.
        skyDragonButton.interactable = Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerAmount >= Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerMaxAmount;
    }

    /// <summary>
    /// Calls SetSkyDragonPower on SkyDragonPowerManager.
    /// Calls PlayerJumpOut on PlayerBehaviour.
    /// </summary>
    public void ActivateSkyDragonPower()
    {
        // Ignored before the intro ends, during the tutorial except at its sky dragon step (which
        // it then dismisses), and while the death animation flag is set.
        if (!playerBehaviour.IsIntroDone)
            return;

        if (!TutorialManager.IsTutorialDone)
        {
            if (UI.Abstract.Screen<TutorialScreen>.Instance.CurrentTutorialIndex != TutorialManager.SkyDragonStep)
                return;
            UI.Abstract.Screen<TutorialScreen>.Instance.HideCurrentTutorial(UI.Abstract.Screen<TutorialScreen>.Instance.CurrentTutorialIndex);
        }

        if (playerBehaviour.CharacterAnimator.GetBool("Death"))
            return;

        // With full dragon power active, every chosen FullPower friend booster image is made
        // transparent, with its list index passed along.
        if (Manager<GameManager>.Instance.HasFullDragonPower)
        {
            for (int i = 0; i < Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Count; i++)
            {
                if (Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i].friendType == FriendBoosterType.FullPower)
                {
                    Manager<FriendBoosterManager>.Instance.TransparentBoosterImage(Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i], i);
                }
            }
        }

        // This method does not check the gauge amount; presses only arrive while the button is
        // interactable, which the gauge sets only when full.
        SpawnPowerConsume();
        MasterAudio.PlaySoundAndForget("skydragon_appear_leave");
        Manager<SkyDragonPowerManager>.Instance.IsFullPower = false;
        Manager<SkyDragonPowerManager>.Instance.SetSkyDragonPower();
        playerBehaviour.PlayerJumpOut();
        ResetSkyDragon();
    }
}

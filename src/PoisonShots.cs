/*
 * A drifting poison cloud. It moves along Dir at one unit per second, and every 0.25 s it picks
 * one random enemy hitbox within 3.8 units and plays its hit effect. Only the owner's copy deals
 * the 0.8 damage, credited to PlayerID. Particles stop at 4 s and the object is destroyed at 5 s.
 */
using UnityEngine;

public class PoisonShots : MonoBehaviour
{
    private Transform _Transform;

    public ParticleSystem Particles;
    public ParticleSystem Particles2;
    public bool isMine = false;
    public int PlayerID = -1;
    private float Timer;
    private float LifeTimer;
    public Vector3 Dir = Vector3.zero;

    private void Start()
    {
        _Transform = transform;
        // Both particle systems sit six units behind the cloud along its local forward axis.
        Particles.transform.localPosition = Vector3.forward * -6;
        Particles2.transform.localPosition = Vector3.forward * -6;
    }

    private void Update()
    {
        // While paused, movement, lifetime and the damage tick all stop.
        if (MainNetwork.GamePaused)
        {
            return;
        }
        // Normalized, so speed ignores Dir's length. A zero Dir leaves the cloud in place.
        _Transform.position += Dir.normalized * Time.deltaTime;

        LifeTimer += Time.deltaTime;
        // Emission stops a second before destruction so existing particles can fade.
        if (LifeTimer >= 4f && Particles.isPlaying == true)
        {
            Particles.Stop();
            Particles2.Stop();
        }
        if (LifeTimer >= 5f)
        {
            Destroy(gameObject);
        }

        Timer -= Time.deltaTime;
        // Timer starts at 0, so the first tick happens on the first unpaused frame.
        if (Timer <= 0f && LifeTimer <= 5)
        {
            Timer = 0.25f;
            Collider[] HitEnemies = Physics.OverlapSphere(_Transform.position, 3.8f, LayerMask.GetMask("EnemyHitBox"));
            if (HitEnemies.Length > 0)
            {
                // One enemy per tick, picked at random from the overlap.
                Collider Other = HitEnemies[Random.Range(0, HitEnemies.Length)];
                EnemyVars _EnemyVars = Other.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
                _EnemyVars.DoHitEffect();

                // Every copy shows the effect, but only the owning client applies damage, so it is
                // counted once.
                if (isMine)
                {
                    _EnemyVars.DealDamage(0.8f, PlayerID);
                }
            }
        }
    }
}

/*
 * Moves a networked snake enemy in straight, grid-aligned legs across a walkable set of points
 * built from the level's enemy spawn points. Start builds that set once per level index and depth
 * layer and caches it in a static table shared by every snake in the same layer. The owning client
 * steers by picking random right-angle headings and picks again whenever the point just ahead
 * falls outside the set. Position and HP are streamed to the other clients.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Snake : MonoBehaviour
{
    PhotonView _PhotonView;
    EnemyVars _EnemyVars;

    Transform _Transform;
    public Renderer Head_Renderer;
    Transform Head_Transform;

    public ParticleSystem TrailParticle;

    /// <summary>
    /// Shared by reference, through SavedTravelPoints, with every snake on the same layer; it holds
    /// points snapped to a 3-unit grid at z = Zpos.
    /// </summary>
    HashSet<Vector3> TravelPoints;
    Vector3 CurrentTravelPoint = Vector3.zero;

    /// <summary>
    /// Layer depth is z rounded to the nearest multiple of 100, so 249 gives 200 and 251 gives 300.
    /// </summary>
    float Zpos;

    /// <summary>
    /// While positive, the snake moves. It then counts down through 0 to -0.3, which acts as a
    /// pause before the next heading.
    /// </summary>
    float ChangeDirTimer;

    /// <summary>
    /// Keyed by the level index and Zpos joined with an underscore; being static, it keeps built
    /// sets for later snakes.
    /// </summary>
    public static Hashtable SavedTravelPoints;

    void Start()
    {
        _EnemyVars = gameObject.AddComponent(typeof(EnemyVars)) as EnemyVars;
        _EnemyVars.HP = 15;
        _EnemyVars._Renderer = new Renderer[] { Head_Renderer };
        _EnemyVars.DeathSoundPitch = 0.5f;

        _PhotonView = GetComponent<PhotonView>();
        _Transform = transform;
        Head_Transform = Head_Renderer.transform;

        TrailParticle.startColor = Head_Renderer.material.color;

        Zpos = Mathf.RoundToInt(_Transform.position.z / 100) * 100;

        if (SavedTravelPoints == null)
        {
            SavedTravelPoints = new Hashtable();
        }

        // Only the first snake to start in a layer builds the set; later ones reuse the same
        // instance.
        if (SavedTravelPoints.ContainsKey(PhotonNetwork.room.CustomProperties["LevelIndex"].ToString() + "_" + Zpos.ToString()))
        {
            TravelPoints = (HashSet<Vector3>)SavedTravelPoints[(PhotonNetwork.room.CustomProperties["LevelIndex"].ToString() + "_" + Zpos.ToString())];
        }
        else
        {
            TravelPoints = new HashSet<Vector3>();
            SavedTravelPoints.Add(PhotonNetwork.room.CustomProperties["LevelIndex"].ToString() + "_" + Zpos.ToString(), TravelPoints);

            // Spawn points come from the LevelSettings stored for this layer's depth.
            List<Vector2> EnemySpawnPoints = ((LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z / 100) * 100]).EnemySpawnPoints;

            foreach (Vector2 _Points in EnemySpawnPoints)
            {
                List<Vector2> ClosestPoints = new List<Vector2>();

                foreach (Vector2 _Points2 in EnemySpawnPoints)
                {
                    // Neighbours are the other points within 30 units. A point with none is linked
                    // to its single nearest point instead, and ties go to the later one in the
                    // list.
                    if (Vector2.Distance(_Points2, _Points) <= 30 && _Points2 != _Points)
                    {
                        ClosestPoints.Add(_Points2);
                    }
                }

                if (ClosestPoints.Count == 0)
                {
                    Vector2 LowestValue = new Vector2(9999, 9999);
                    foreach (Vector2 _Points2 in EnemySpawnPoints)
                    {
                        if (Vector2.Distance(_Points2, _Points) <= Vector2.Distance(LowestValue, _Points) && _Points2 != _Points)
                        {
                            LowestValue = _Points2;
                        }
                    }

                    ClosestPoints.Add(LowestValue);
                }

                Vector2 NewLerpingPos = Vector2.zero;

                foreach (Vector2 _Points2 in ClosestPoints)
                {
                    // t = i/4 gives 0, 0.25, 0.5, 0.75 and 1. Vector2.Lerp clamps t above 1, so i
                    // from 4 to 9 all land on the neighbour.
                    for (int i = 0; i < 10; i++)
                    {
                        NewLerpingPos = Vector2.Lerp(_Points, _Points2, i / 4.0f);

                        Vector3 NewAddPos = new Vector3(0, 0, Zpos);

                        int x = -5;
                        int y = -4;

                        // Sweeps offsets x from -5 to 5 and y from -4 to 5 (110 per sample) and
                        // snaps each to the 3-unit grid, widening the line into a band. For
                        // example, sample (10,7) with offset (-5,-4) gives (6,3).
                        for (; y < 6; )
                        {
                            NewAddPos.x = Mathf.Round((NewLerpingPos.x + x) / 3) * 3;
                            NewAddPos.y = Mathf.Round((NewLerpingPos.y + y) / 3) * 3;

                            if (TravelPoints.Contains(NewAddPos) == false)
                            {
                                TravelPoints.Add(NewAddPos);
                            }

                            x += 1;
                            if (x >= 6)
                            {
                                x = -5;
                                y += 1;
                            }
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        // Only the owner moves the snake; other clients get its position through
        // OnPhotonSerializeView.
        if (_PhotonView.isMine == true && _EnemyVars.IsActive == true)
        {
            // Moves 10 units per second along the local right axis.
            if (ChangeDirTimer > 0)
            {
                _Transform.position += _Transform.TransformDirection(Vector3.right) * 10 * Time.deltaTime;
            }

            ChangeDirTimer -= Time.deltaTime;
            // After 1 s of moving and 0.3 s of standing still, it picks one of four headings about
            // z: 0, 90, 180 or 270 degrees.
            if (ChangeDirTimer <= -0.3f)
            {
                ChangeDirTimer = 1.0f;
                _Transform.localEulerAngles = new Vector3(0, 0, 90 * UnityEngine.Random.Range(0, 4));
            }

            // The look-ahead point is the grid point nearest to a spot 2 units ahead along the
            // heading.
            CurrentTravelPoint.x = Mathf.Round((_Transform.position.x + _Transform.TransformDirection(Vector3.right * 2).x) / 3) * 3;
            CurrentTravelPoint.y = Mathf.Round((_Transform.position.y + _Transform.TransformDirection(Vector3.right * 2).y) / 3) * 3;
            CurrentTravelPoint.z = Zpos;

            if (TravelPoints.Contains(CurrentTravelPoint) == false)
            {
                // Setting -1 stops movement on the next frame and sends the countdown past -0.3 at
                // once, so a new heading is rolled every frame until one points onto the grid.
                ChangeDirTimer = -1.0f;
            }
        }
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Skips streams that arrive before Start has cached the transform.
        if (_Transform != null)
        {
            if (stream.isWriting == true)
            {
                // The reader takes values in the same order they are written: position, then HP
                // read as a float.
                stream.SendNext(_Transform.position);

                stream.SendNext(_EnemyVars.HP);
            }
            else
            {
                _Transform.position = (Vector3)stream.ReceiveNext();

                _EnemyVars.HP = (float)stream.ReceiveNext();
            }
        }
    }
}

/*
 * Floats an enemy's health label above its hitboxes each frame, shows the rounded guessed HP or an
 * animated placeholder, and swaps in random glitch text when enabled. Start caches the colliders
 * and text scale once, and LateUpdate uses that cache to place, scale, tint and fill the label.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyHP : MonoBehaviour {
    public List<Transform> HitBox_List;
    public EnemyVars _EnemyVars;
    public bool OnlyMainHitbox;
    public bool DoGlitchHP;
    private float GlitchHPTimer;
    private string GlitchHPText = string.Empty;
    Collider[] _Colliders;

    public TextMesh _TextMesh;
    Transform _TextMesh_Transform;
    Vector3 _TextMesh_DefaultSize;

    Transform _Transform;
    public string _AdditionalText = string.Empty;
    private float OldHP = -1f;
    private string DecimalsString = string.Empty;

    Bounds _Bounds;
    public ParticleSystem _GlitchParticles;

    void Start() {
        _Transform = transform;

        _TextMesh_Transform = _TextMesh.transform;
        _TextMesh_DefaultSize = _TextMesh_Transform.localScale;

        if (!OnlyMainHitbox) {
            _Colliders = new Collider[HitBox_List.Count];
            for (int i = 0; i < HitBox_List.Count; i++) {
                _Colliders[i] = HitBox_List[i].GetComponent<Collider>();
            }
        }
        // When only the main hitbox is wanted, the last list entry flagged as main wins, and the
        // first entry is the fallback if none is flagged.
        if (OnlyMainHitbox) {
            _Colliders = new Collider[1];
            for (int i = 0; i < HitBox_List.Count; i++) {
                if (HitBox_List[i].GetComponent<HitBox>().Hitbox_Main) {
                    _Colliders[0] = HitBox_List[i].GetComponent<Collider>();
                }
            }
            if (_Colliders[0] == null) {
                _Colliders[0] = HitBox_List[0].GetComponent<Collider>();
            }
        }
        if (DoGlitchHP) {
            _GlitchParticles.Play();
        }
    }

    void LateUpdate() {
        // The label removes itself once its enemy is gone or is a boss.
        if (_EnemyVars == null || _EnemyVars.IsBoss) {
            DestroyImmediate(gameObject);
            return;
        }
        _TextMesh.color = Color.Lerp(_EnemyVars._Renderer_SharedMaterial.color, Color.white, 0.6f);

        // The label box is the union of all cached collider bounds, and the label sits 0.7 units
        // above its top face.
        if (_Colliders.Length > 0) {
            _Bounds = _Colliders[0].bounds;
            foreach (var hit in _Colliders) {
                _Bounds.Encapsulate(hit.bounds);
            }
        } else {
            _Bounds = new Bounds(_EnemyVars.transform.position, Vector3.zero);
        }
        _Transform.position = _Bounds.center + Vector3.up * _Bounds.extents.y + Vector3.up * 0.7f;

        // An inactive, unfrozen enemy hides the label; otherwise the label eases back toward full
        // size.
        if (!_EnemyVars.IsActive && _EnemyVars.Freeze <= 0f) {
            _Transform.localScale = Vector3.zero;
        } else {
            _Transform.localScale = Vector3.Lerp(_Transform.localScale, Vector3.one, 5 * Time.deltaTime);
        }

        if (_EnemyVars.LocalGuessedHP > 0f) {
            _TextMesh.text = _AdditionalText + "\n" + Mathf.Floor(_EnemyVars.LocalGuessedHP).ToString();
            // Two decimals are shown after a comma. For example, 12.34 gives "0.34", and the
            // substring after "0." gives "12,34". A fraction like 0.996 rounds to "1", which is
            // too short, so no decimals are added.
            if (_EnemyVars.LocalGuessedHP - Mathf.Floor(_EnemyVars.LocalGuessedHP) > 0.0099999f) {
                DecimalsString = (Mathf.Round((_EnemyVars.LocalGuessedHP - Mathf.Floor(_EnemyVars.LocalGuessedHP)) * 100f) / 100f).ToString();
                if (DecimalsString.Length > 2) {
                    _TextMesh.text = _TextMesh.text + "<size=30>," + DecimalsString.Substring(2, DecimalsString.Length - 2) + "</size>";
                }
            }
        } else {
            // PingPong sweeps 0 to 3 and back, so the dots cycle three, two, one, two and so on.
            if (Mathf.PingPong(Time.time * 11, 3) <= 1f) {
                _TextMesh.text = _AdditionalText + "\n" + ". . .";
            } else if (Mathf.PingPong(Time.time * 11, 3) <= 2f) {
                _TextMesh.text = _AdditionalText + "\n" + ". .";
            } else if (Mathf.PingPong(Time.time * 11, 3) <= 3f) {
                _TextMesh.text = _AdditionalText + "\n" + ".";
            }
        }

        if (DoGlitchHP) {
            GlitchHPTimer -= Time.deltaTime;
            // A new glitch string is chosen at random intervals of 0.5 to 4 seconds, and it
            // overrides the HP text while enabled.
            if (GlitchHPTimer <= 0f) {
                GlitchHPTimer = Random.Range(0.5f, 4f);
                string[] str = new string[] { "???", "????", "(/&R", "?)=(/%", "§$HZ", "8&$G&", ":)", "1337", "=?=/&", "!85/&", ")(/(/&$%" };
                GlitchHPText = str[Random.Range(0, str.Length)];
            }
            _TextMesh.text = _AdditionalText + "\n" + GlitchHPText;
        }

        if (OldHP != Mathf.Clamp(_EnemyVars.LocalGuessedHP, 0f, 9999f)) {
            if (OldHP != -1f) {
                _TextMesh_Transform.localScale = _TextMesh_DefaultSize * 1.6f;
            }
            OldHP = Mathf.Clamp(_EnemyVars.LocalGuessedHP, 0f, 9999f);
        }
        _TextMesh_Transform.localScale = Vector3.Lerp(_TextMesh_Transform.localScale, _TextMesh_DefaultSize, 2f * Time.deltaTime);
    }
}

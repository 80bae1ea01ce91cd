/*
 * Drives one animated character model. Each time Process is called it reads the Animator's layer-0
 * state and, from per-state tables, fires timed events, visibility keys, weapon trails, sounds and
 * user callbacks at fractional points of each animation loop. Awake creates an effect container
 * and calls Init, which builds a ModelTemplate and asks the table managers to load weapon-trail
 * and sound tables; their callbacks fill the table fields later. The first Update after
 * TableManager reports loading complete resolves visibility keys to renderers and caches dummy
 * nodes. Whenever the state changes or a loop wraps, ChangeState rebuilds the pending lists, and
 * each per-frame step removes entries once their time has passed, so each fires at most once per
 * pass.
 */
using UnityEngine;
using System.Collections.Generic;
using Magi;
using Common;

public class Model : MonoBehaviour
{
    /// <summary>
    /// Snapshot of the Animator's layer-0 state. The integer part of normalizedTime counts finished
    /// loops and the fraction is the position within the current loop, which is how Process detects
    /// wraps.
    /// </summary>
    private struct SStateInfo
    {
        public int nameHash;
        public float normalizedTime;
    }

    /// <summary>
    /// Pairs a trail component on an equipped object with the table row that gives its state and
    /// emit window. ChangeState builds these for the current state only.
    /// </summary>
    private struct SWeaponTrail
    {
        public MagiMeleeWeaponTrail magiMeleeWeaponTrail;
        public WeaponTrailTable.CTable table;
    }

    /// <summary>
    /// One sound chosen for the current pass. SoundProcess compares normalizedTime with the
    /// fractional loop time and drops the entry once it has played.
    /// </summary>
    struct SSound
    {
        public int soundFileHash;
        public float normalizedTime;
        public AudioClip audioClip;
    }

    /// <summary>
    /// Hit-pause phases stepped by Process. Pause holds the animator at speed 0, fastPlay runs it
    /// at 10x for a tenth of the pause length, and None leaves speed to the speed property.
    /// </summary>
    private enum EHitPauseType
    {
        None, Pause, fastPlay,
    }

    /// <summary>
    /// Runtime form of a template visibility key, with the named node and its MeshRenderer already
    /// resolved. An alpha above 0.2 shows the node and its subtree; anything else hides them.
    /// </summary>
    public class VisibilityKey
    {
        public float normalizedTime;
        public string name;
        public Transform t;
        public MeshRenderer mr;
        public float alpha;

        ~VisibilityKey() {
            t = null;
            mr = null;
        }
    }

    /// <summary>
    /// A callback registered through SetUserEventKey. When the fractional time of its state reaches
    /// normalizedTime, UserKeyProcess sends functionName to this GameObject with the key itself as
    /// the argument, so param travels inside it.
    /// </summary>
    public class SUserEventKey
    {
        public int nameHash;
        public float normalizedTime;
        public string functionName;
        public object[] param;

        ~SUserEventKey() {
            param = null;
        }
    }

    /// <summary>
    /// Root used for the dummy search. Awake and InitDummy fall back to this object's own transform
    /// when it is not assigned.
    /// </summary>
    [HideInInspector]
    public Transform goTransform_ = null;
    [HideInInspector]
    public MagiMecanimEventData magiMecanimEventData_ = null;
    [HideInInspector]
    public Object animatorController_ = null;                  ///< デフォルトのAnimatorController
    [HideInInspector]
    public Animator animator_ = null;                          ///< アニメータ

    /// <summary>
    /// Passed to ModelTemplate.CreateTemplate in Init.
    /// </summary>
    [HideInInspector]
    public string mdataFileName_;                              ///< mdataファイル名
    [HideInInspector]
    public ModelTemplate modelTemplate_;                          ///< テンプレート

    /// <summary>
    /// Lower-cased before loading. An empty string skips the load, so weaponTrailTable_ stays null
    /// and no trails are driven.
    /// </summary>
    [HideInInspector]
    public string weaponTrailTableName_;                       ///< WeaponTrailのファイル名
    /// <summary>
    /// Lower-cased before loading. An empty string skips the load, so soundTable_ stays null.
    /// </summary>
    [HideInInspector]
    public string soundTableName_;                             ///< Soundのファイル名

    [HideInInspector]
    public GameObject[] parts_;
    /// <summary>
    /// Equipped instances keyed by the lower-cased bone name, as EquipItem stores them. ChangeState
    /// looks up trail rows by the same key with the default case-sensitive comparer, so table keys
    /// must also be lower case to match.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, GameObject> equip_ = new Dictionary<string, GameObject>();

    [HideInInspector]
    public string visibilityPath_ = string.Empty;
    private SStateInfo currentBaseState_;                      ///< 現在のステート
    private SStateInfo lastBaseState_;                         ///< 過去のステート
    /// <summary>
    /// Layer-0 normalized time seen at the end of the previous Process. It is compared with the new
    /// value to spot a change in loop count or a backward jump.
    /// </summary>
    private float lastNormalizedTime_;
    private Dictionary<string, Transform> dummies_;               ///< キャッシュ済みダミー

    private bool initFirst_;                                   ///< 初期化フラグ
    private bool firstUpdate;                                  ///< VisibilityKeyをInit用のフラグ
    private MecanimTransition nextTransition_;                    ///< 次のTransition先
    /// <summary>
    /// Conditions stored by SetNextMotion and handed back through setCurrentMotionCB_ once the
    /// transition's end time is reached.
    /// </summary>
    private ModelTemplate.SCondition[] nextConditions_;
    /// <summary>
    /// Signature of the next-motion callback. Process passes the current state hash and the
    /// conditions stored by SetNextMotion.
    /// </summary>
    public delegate void delegateSetCurrentMotionCB(int hashState, params ModelTemplate.SCondition[] conditions);
    private delegateSetCurrentMotionCB setCurrentMotionCB_;    ///< SetCurrentMotion処理の通知コールバック
    private WeaponTrailTable weaponTrailTable_ = null;               ///< WeaponTrailのテーブル
    private SoundTable soundTable_ = null;                     ///< Soundのテーブル
    private SoundTable.CTable selectedSoundTable_;             ///< 現在のStateにあったテーブル
    private List<SWeaponTrail> selectedWeaponTrail_;              ///< 現在のステートにある武器の残像リスト
    private List<SSound> selectedSound_;                       ///< 現在のステートにあるサウンドリスト

    private float speed_ = 1.0f;                               ///< モデルの再生
    private float scale_ = 1.0f;                               ///< モデルのスケール

    /// <summary>
    /// Holds the previous call's normalized time, because Process copies it before reading the
    /// animator. The transition end-time test uses this lagged value.
    /// </summary>
    private float currentNormalizedTime_;
    private bool localPlayer_;                                 ///< プレイヤーか

    private string currentMotion_ = string.Empty;
    private int hashCurrentMotion_;                            ///< 現在のモーションのidをキャッシュしておく
    private string nextMotion_ = string.Empty;
    private int hashNextMotion_;                               ///< nextMotionのidをキャッシュしておく
    private int selectedUserKeyStateNameHash_;                 ///< Userキーのステート
    private List<SUserEventKey> selectedUserKey_ = new List<SUserEventKey>();       ///< Userデータキー

    private EHitPauseType hitPause_;
    /// <summary>
    /// Time.time at which the current hit-pause phase ends. hitPauseDuration_ keeps the original
    /// pause length so the fast phase can be sized as a tenth of it.
    /// </summary>
    private float hitPauseEndTime_;
    private float hitPauseDuration_;

    private Character character;
    /// <summary>
    /// Maps layer index to state name hash to resolved keys, and is rebuilt by InitVisibilityKey. A
    /// state whose keys all failed to resolve still has an entry holding an empty list.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<VisibilityKey>>> visibilityKey_ = new Dictionary<int, Dictionary<int, List<VisibilityKey>>>();
    /// <summary>
    /// Maps state name hash to registered user keys. These lists are never drained; ChangeState
    /// copies them into selectedUserKey_ for each pass.
    /// </summary>
    private Dictionary<int, List<SUserEventKey>> userEventKeyData_ = new Dictionary<int, List<SUserEventKey>>();

    /// <summary>
    /// Per-model container under the shared _InstanceEffect object. Spawned effects are parented
    /// here rather than under the model, and destroying it in OnDestroy takes them with it.
    /// </summary>
    private GameObject effectGroup;

    /// <summary>
    /// Pending mecanim events of the current pass. ResetMecanimEvent refills the list and PlayEvent
    /// drains it as event times pass.
    /// </summary>
    private List<MagiMecanimEvent> mecanimEvent_ = new List<MagiMecanimEvent>();
    /// <summary>
    /// Pending visibility keys of the current pass. ResetVisibilityEvent refills the list and
    /// PlayEvent drains it.
    /// </summary>
    private List<VisibilityKey> visibilityKeyEvent_ = new List<VisibilityKey>();

    /// <summary>
    /// Set once Process sees the animator actually in the requested motion. Until then the
    /// next-motion end-time check is skipped.
    /// </summary>
    private bool currentMotionOn_;
    /// <summary>
    /// While this is set and the animator reports a state other than the requested one, Process
    /// returns before any event or bookkeeping work. SetCurrentMotion clears it.
    /// </summary>
    private bool crossFade_;

    /// <summary>
    /// An effect that follows its dummy every frame. point, euler and scale are the event's
    /// offsets, which EffectProcess reapplies relative to the dummy and the model.
    /// </summary>
    private class AttachParentEffect
    {
        public GameObject igo;
        public Vector3 euler;
        public Vector3 point;
        public Vector3 scale;
        public Transform dummy;
    }

    private Vector3 prefabScale_ = Vector3.one;
    private List<AttachParentEffect> effectAttachParent_ = new List<AttachParentEffect>();

    // ===========================================================================================
    private void Awake()
    {
        // Shared root for the effects of all models. The first model that does not find it creates
        // it.
        var InstanceEffect = GameObject.Find( "_InstanceEffect" );
        if( InstanceEffect == null )
        {
            InstanceEffect = new GameObject( "_InstanceEffect" );
        }
        // エフェクトの入れ物を作成
        this.effectGroup = new GameObject( string.Format( "{0} effect_group", gameObject.name ) );
        // Placing the group under the shared root means spawned effects do not inherit the model's
        // transform.
        this.effectGroup.transform.parent = InstanceEffect.transform;

        // Read by OnEvent's camera gating in NormalMode and InfinityMode.
        this.character = gameObject.GetComponent<Character>();

        if( goTransform_ == null )
        {
            goTransform_ = gameObject.transform;
        }
        
        // Init is guarded by initFirst_, so if it was called earlier this call does nothing.
        Init();
    }

    // ===========================================================================================
    private void OnDestroy()
    {
        // Destroying the group also destroys every effect still parented under it.
        if( effectGroup != null )
        {
            Destroy( effectGroup );
        }
        equip_ = null;
        goTransform_ = null;
        magiMecanimEventData_ = null;
        animatorController_ = null;
        animator_ = null;
        mdataFileName_ = null;
        modelTemplate_ = null;
        weaponTrailTableName_ = null;
        soundTableName_ = null;
        parts_ = null;
        dummies_ = null;
        nextTransition_ = null;
        nextConditions_ = null;
        setCurrentMotionCB_ = null;
        weaponTrailTable_ = null;
        soundTable_ = null;
        selectedSoundTable_ = null;
        selectedWeaponTrail_ = null;
        selectedSound_ = null; 
        visibilityKey_ = null;
        userEventKeyData_ = null;
        selectedUserKey_ = null;
        character = null;
        mecanimEvent_ = null;
        visibilityKeyEvent_ = null;
        effectAttachParent_ = null;
    }

    // ===========================================================================================
    void Start()
    {
    }

    // ===========================================================================================
    void Update()
    {
        // Visibility keys and dummies are resolved only once TableManager exists and reports
        // loading complete. Until then this returns and tries again on the next frame; after
        // success it never runs again.
        if( !firstUpdate )
        {
            if( TableManager.Instance == null )
            {
                return;
            }
            if( TableManager.Instance.IsLoadComplate == false )
            {
                return;
            }
            InitVisibilityKey();
            InitDummy();
            prefabScale_ = transform.localScale;
            firstUpdate = true;
        }
    }

    // ===========================================================================================
    void LateUpdate()
    {
    }

    // ===========================================================================================
    bool GetTransform( ref Transform result, Transform parent,  string name )
    {
        // Depth-first, pre-order search for an exact, case-sensitive name match below parent;
        // parent itself is not tested. When nothing matches, result is left unchanged and false is
        // returned.
        foreach( Transform child in parent.transform )
        {
            if( child.name == name )
            {
                result = child;
                return true;
            }

            if( GetTransform( ref result, child, name ) )
            {
                return true;
            }
        }
        return false;
    }

    // ===========================================================================================
    public void Init()
    {
        // Runs at most once per component.
        if( initFirst_ )
        {
            return;
        }

        initFirst_ = true;

        if (CharacterManager.Instance != null)
        {
            // In Lobby mode nothing is loaded, so modelTemplate_ keeps its current value and both
            // tables stay null. Without a CharacterManager the loading always happens.
            if (!CharacterManager.Instance.mode_.Equals(CharacterManager.EMode.Lobby))
            {
                modelTemplate_ = ModelTemplate.CreateTemplate(mdataFileName_);

                // WeaponTrail用テーブル
                if (weaponTrailTableName_ != string.Empty)
                {
                    // The table arrives through WeaponTrailTableComplateCB, possibly after Process
                    // has started. Since only ChangeState reads weaponTrailTable_, trails take
                    // effect from the next state change or loop wrap.
                    WeaponTrailTableManager.Instance.LoadWeaponTrailTable(weaponTrailTableName_.ToLower(), WeaponTrailTableComplateCB);
                }

                // サウンド用テーブル
                if (soundTableName_ != string.Empty)
                {
                    // SoundTableComplateCB keeps the table only if the sound option is on.
                    SoundTableManager.Instance.LoadSoundTable(soundTableName_.ToLower(), SoundTableComplateCB);
                }
            }
        }
        else
        {
            modelTemplate_ = ModelTemplate.CreateTemplate(mdataFileName_);

            // WeaponTrail用テーブル
            if (weaponTrailTableName_ != string.Empty)
            {
                WeaponTrailTableManager.Instance.LoadWeaponTrailTable(weaponTrailTableName_.ToLower(), WeaponTrailTableComplateCB);
            }

            // サウンド用テーブル
            if (soundTableName_ != string.Empty)
            {
                SoundTableManager.Instance.LoadSoundTable(soundTableName_.ToLower(), SoundTableComplateCB);
            }
        }
    }

    // ===========================================================================================
    void InitVisibilityKey()
    {
        if (modelTemplate_ == null)
        {
            return;
        }

        // Rebuilt from scratch, discarding anything from a previous call.
        visibilityKey_ = new Dictionary<int, Dictionary<int, List<VisibilityKey>>>();
        var keys = modelTemplate_.GetVisibilityKey();
        foreach( KeyValuePair<int, Dictionary<int, List<ModelTemplate.VisibilityKey>>> layerKV in keys )
        {
            Dictionary<int, List<VisibilityKey>> hashTableFromLayerAndHash = new Dictionary<int, List<VisibilityKey>>();
            int layerID = layerKV.Key;
            visibilityKey_.Add( layerID, hashTableFromLayerAndHash );
            foreach( KeyValuePair<int, List<ModelTemplate.VisibilityKey>> kv in layerKV.Value )
            {
                List<VisibilityKey> lsKeys = new List<VisibilityKey>();
                hashTableFromLayerAndHash.Add( kv.Key, lsKeys );
                foreach( ModelTemplate.VisibilityKey vkeys in kv.Value )
                {
                    Transform t = null;
                    // Names are matched exactly under this transform, not under goTransform_. Keys
                    // whose node is missing or has no MeshRenderer are dropped.
                    GetTransform( ref t, this.transform, vkeys.name );
                    if( t != null )
                    {
                        MeshRenderer meshRenderer = t.GetComponent<MeshRenderer>();
                        if( meshRenderer == null )
                        {
                            continue;
                        }

                        VisibilityKey vk = new VisibilityKey();
                        vk.normalizedTime = vkeys.normalizedTime;
                        vk.name = vkeys.name;
                        vk.alpha = vkeys.alpha;
                        vk.t = t;
                        vk.mr = meshRenderer;
                        lsKeys.Add( vk );
                    }
                }
            }
        }
    }

    // ===========================================================================================
    void Finish()
    {
    }

    // ===========================================================================================
    void ChangeState()
    {
        // Re-arms the per-pass event and visibility lists. Through ResetMecanimEvent this also
        // cancels any next motion armed by SetNextMotion.
        ResetEvent();

        // Every trail is switched off first, so a trail left emitting by the previous state stops
        // even if the new state has no row for it.
        foreach( var child in equip_ )
        {
            var ps = child.Value.GetComponent<MagiMeleeWeaponTrail>();
            if( ps == null )
            {
                continue;
            }

            ps.Emit = false;
        }

        selectedWeaponTrail_ = null;
        Dictionary<string, WeaponTrailTable.CTable> selectHashTable;
        // FindWeaponTrail returns the new state's rows keyed by equip name. Rows whose equip is
        // missing or has no trail component are skipped.
        if( weaponTrailTable_ != null && weaponTrailTable_.FindWeaponTrail( currentBaseState_.nameHash, out selectHashTable ) )
        {
            selectedWeaponTrail_ = new List<SWeaponTrail>();
            foreach( KeyValuePair<string, WeaponTrailTable.CTable> child in selectHashTable )
            {
                GameObject go;
                if( !equip_.TryGetValue( child.Key, out go ) )
                {
                    continue;
                }

                MagiMeleeWeaponTrail ms = go.GetComponent<MagiMeleeWeaponTrail>();
                if (ms == null)
                {
                    continue;
                }
                ms.Emit = false;

                var s = new SWeaponTrail();
                s.magiMeleeWeaponTrail = ms;
                s.table = child.Value;
                selectedWeaponTrail_.Add( s );
            }
        }

        selectedSound_ = null;
        // Sounds are rolled once per pass. A row is kept only when the roll from Random.Range(0,1)
        // does not exceed its random value, so random 0.3 keeps the sound in about 30% of passes
        // and 1.0 keeps it always.
        if( soundTable_ != null && soundTable_.FindSound( currentBaseState_.nameHash, out selectedSoundTable_ ) )
        {
            selectedSound_ = new List<SSound>();
            for( int i=0; i<selectedSoundTable_.soundFile.Length; i++ )
            {
                AudioClip a;
                // Only clips already held by AudioClipManager are considered.
                if( ! AudioClipManager.Instance.TryGetValue( selectedSoundTable_.soundFile[i].soundFileHash, out a ) )
                {
                    continue;
                }
                float a2 = Random.Range( 0.0f, 1.0f );
                if( selectedSoundTable_.soundFile[i].random < a2 )
                {
                    continue;
                }
                SSound ss = new SSound();
                ss.soundFileHash = selectedSoundTable_.soundFile[i].soundFileHash;
                ss.normalizedTime = selectedSoundTable_.soundFile[i].normalizedTime;
                ss.audioClip = a;
                selectedSound_.Add( ss );
            }
        }

        // AddRange copies the key references, so UserKeyProcess can remove fired keys without
        // emptying userEventKeyData_. The hash stays 0 when the state has no keys.
        selectedUserKey_.Clear();
        selectedUserKeyStateNameHash_ = 0;
        List<SUserEventKey> userKeys;
        if( userEventKeyData_.TryGetValue( currentBaseState_.nameHash, out userKeys ) )
        {
            selectedUserKey_.AddRange( userKeys );
            selectedUserKeyStateNameHash_ = currentBaseState_.nameHash;
        }
    }

    // ===========================================================================================
    void SetLastNormalizedTime( float lastNormalizedTime )
    {
        lastNormalizedTime_ = lastNormalizedTime;
    }

    // ===========================================================================================
    /**@brief 毎フレーム処理
     */
    public void Process()
    {
        // Saved before the refresh, so currentNormalizedTime_ trails the animator by one call.
        currentNormalizedTime_ = currentBaseState_.normalizedTime;
        // Only layer 0 is tracked; other layers never trigger anything here.
        var info = animator_.GetCurrentAnimatorStateInfo( 0 );
        currentBaseState_.nameHash = info.nameHash;
        currentBaseState_.normalizedTime = info.normalizedTime;

        // 次のアニメーションにいかないように
        if( crossFade_ &&
            currentBaseState_.nameHash != hashCurrentMotion_ )
        {
            // This early return also skips updating lastBaseState_ and lastNormalizedTime_. The
            // state change is therefore detected on the first call where the animator reports the
            // requested motion.
            return;
        }

        // currentMotionOn_ stays true until the next Play, CrossFade or SetCurrentMotion clears
        // it.
        if( currentBaseState_.nameHash == hashCurrentMotion_ )
        {
            currentMotionOn_ = true;
        }

        // For example, a last time of 0.97 and a current time of 1.02 give 0 and 1: a new loop of
        // the same state, so ChangeState re-arms everything for the second pass.
        int lastIntTime = (int)lastNormalizedTime_;
        int currentIntTime = (int)currentBaseState_.normalizedTime;

        // ステート切り替わったとき
        if( currentBaseState_.nameHash != lastBaseState_.nameHash )
        {
            ChangeState();
        }
        else
        // ループ処理開始
        if( currentIntTime != lastIntTime )
        {
            ChangeState();
        }

        // ループの終わりから始まりに
        if( currentBaseState_.normalizedTime < lastNormalizedTime_ )
        {
            // A backward jump within the same integer part, such as 0.8 to 0.1, also re-arms. When
            // this coincides with a state change, ChangeState runs twice in one call and the sound
            // choices are rolled again.
            ChangeState();
        }

        switch( hitPause_ )
        {
        case EHitPauseType.None:
            break;
        case EHitPauseType.Pause:  // 二回以上喰らった場合に時間がループして戻ってしまうために
            // After the pause the animator runs at 10x for a tenth of the pause, covering about
            // the frozen animation time. For example, a 0.2 s pause gives 0.02 s at 10x, which is
            // roughly 0.2 s of animation.
            if( Time.time > hitPauseEndTime_ )
            {
                animator_.speed = 10.0f;
                hitPause_ = EHitPauseType.fastPlay;
                hitPauseEndTime_ = Time.time + hitPauseDuration_ * 0.1f;
            }
            break;
        case EHitPauseType.fastPlay:
            if( Time.time > hitPauseEndTime_ )
            {
                // The fast phase ends by restoring speed_, the value last set through the speed
                // property.
                animator_.speed = speed_;
                hitPause_ = EHitPauseType.None;
            }
            break;
        }

        if( currentMotionOn_ )
        {
            if( nextTransition_ != null )
            {
                // endTime is compared with the previous call's normalized time. The callback fires
                // on every call while this holds, until ResetNextMotion, a new motion or the next
                // ChangeState clears nextTransition_.
                if( currentNormalizedTime_ >= nextTransition_.endTime )
                {
                    if( setCurrentMotionCB_ != null )
                    {
                        setCurrentMotionCB_( currentBaseState_.nameHash, nextConditions_ );
                    }
                }
            }
        }

        // All five steps read the refreshed currentBaseState_. The previous-call values are
        // overwritten only after they finish.
        PlayEvent();
        WeaponTrailProcess();
        SoundProcess();
        EffectProcess();
        UserKeyProcess();
        lastNormalizedTime_ = currentBaseState_.normalizedTime;
        lastBaseState_ = currentBaseState_;
    }

    // ===========================================================================================
    public void WeaponTrailProcess()
    {
        if( (selectedWeaponTrail_ == null) )
        {
            return;
        }
        int currentIntTime = (int)currentBaseState_.normalizedTime;

        foreach( var child in selectedWeaponTrail_ )
        {
            if( currentBaseState_.nameHash != child.table.stateNameHash )
            {
                child.magiMeleeWeaponTrail.Emit = false;
                continue;
            }
            // Unlike sounds and events, this window test uses the full normalized time including
            // the loop count. On a second loop at 1.3, a 0.2 to 0.5 window therefore does not
            // match. A row for a different state turns its trail off.
            if( currentBaseState_.normalizedTime >= child.table.startNormalizedTime &&
                currentBaseState_.normalizedTime <= child.table.endNormalizedTime )
            {
                child.magiMeleeWeaponTrail.Emit = true;
            }
            else
            {
                child.magiMeleeWeaponTrail.Emit = false;
            }
        }
    }

    // ===========================================================================================
    public void SoundProcess()
    {
        if( (selectedSound_ == null) )
        {
            return;
        }
        // selectedSoundTable_ is the row found at the last ChangeState. If the animator reports
        // another state, nothing plays until ChangeState runs again.
        if( currentBaseState_.nameHash != selectedSoundTable_.stateNameHash )
        {
            return;
        }
        int currentIntTime = (int)currentBaseState_.normalizedTime;

        // This is the fraction within the current loop. For example, 2.35 gives 0.35, so a sound
        // keyed at 0.3 plays now.
        var currentTime = currentBaseState_.normalizedTime - currentIntTime;
        var removeList = new List<SSound>();
        foreach( var child in selectedSound_ )
        {
            if( currentTime >= child.normalizedTime )
            {
                // Each entry is removed whether or not it plays, so every chosen sound plays at
                // most once per pass. Removal waits until after the loop because a List cannot
                // change while it is enumerated.
                removeList.Add( child );
                if( child.audioClip == null )
                {
                    continue;
                }

                AudioClipManager.Instance.PlayModel( child.soundFileHash, this, child.audioClip, localPlayer_ );
            }
        }

        foreach( var r in removeList )
        {
            selectedSound_.Remove( r );
        }
    }

    // ===========================================================================================
    void UserKeyProcess()
    {
        if( (selectedUserKey_ == null) )
        {
            return;
        }
        if( selectedUserKey_.Count == 0 )
        {
            return;
        }
        // Keys are tied to the state they were selected for. If the animator reports another state
        // before ChangeState runs, they stay pending.
        if( currentBaseState_.nameHash != selectedUserKeyStateNameHash_ )
        {
            return;
        }
        int currentIntTime = (int)currentBaseState_.normalizedTime;

        var currentTime = currentBaseState_.normalizedTime - currentIntTime;
        var removeList = new List<SUserEventKey>();
        foreach( var child in selectedUserKey_ )
        {
            if( currentTime >= child.normalizedTime )
            {
                removeList.Add( child );
                // SendMessage without options requires a receiver, so Unity logs an error when no
                // component on this GameObject has a method named functionName. The key itself is
                // the argument.
                SendMessage( child.functionName, child );
            }
        }

        foreach( var r in removeList )
        {
            selectedUserKey_.Remove( r );
        }
    }

    // ===========================================================================================
    /**@brief サウンドの再生
     */
    public void PlaySound( int stateNameHash )
    {
        // Plays the given state's sounds right away, independent of animation time, with the same
        // per-row random roll as ChangeState. Nothing is queued or removed.
        if( soundTable_ == null )
        {
            return;
        }

        SoundTable.CTable soundTable;
        if( soundTable_.FindSound( stateNameHash, out soundTable ) )
        {
            for( int i = 0; i < soundTable.soundFile.Length; i++ )
            {
                AudioClip a;
                if( !AudioClipManager.Instance.TryGetValue( soundTable.soundFile[i].soundFileHash, out a ) )
                {
                    continue;
                }
                float a2 = Random.Range( 0.0f, 1.0f );
                if( soundTable.soundFile[i].random < a2 )
                {
                    continue;
                }
                AudioClipManager.Instance.PlayModel( soundTable.soundFile[i].soundFileHash, this, a, localPlayer_ );
            }
        }
    }

    // ===========================================================================================
    /**@brief モーション切り替わり通知CBの設定
     */
    public void SetCurrentMotionCB( delegateSetCurrentMotionCB cb )
    {
        setCurrentMotionCB_ = cb;
    }

    // ===========================================================================================
    public Transform FindChild( string name, Transform t )
    {
        // Case-insensitive substring match, depth-first and pre-order. The first descendant whose
        // name contains name wins, so a short fragment can match an unintended node that comes
        // earlier in the hierarchy.
        var lowerName = name.ToLower();
        foreach( Transform child in t )
        {
            if( child.name.ToLower().Contains( lowerName ) )
            {
                return child;
            }
            var ret = FindChild( name, child );
            if( ret != null )
            {
                return ret;
            }
        }
        return null;
    }

    // ===========================================================================================
    public void UnequipItem( string boneName )
    {
        GameObject value;
        if( !equip_.TryGetValue( boneName, out value ) )
        {
            return;
        }
    }

    // ===========================================================================================
    public void EquipItem( string boneName, GameObject equipObjectPrefab )
    {
        // The bone is found by partial name match, so boneName may be only a fragment of the node
        // name.
        var equipFrame = FindChild( boneName, transform );
        if( equipFrame == null ||
            equipObjectPrefab == null )
        {
            MagiDebug.Log( string.Format( "transform not found = {0}", boneName ) );
            return;
        }

        // 残像をoffにして開始
        var lp = equipObjectPrefab.transform.localPosition;
        var lr = equipObjectPrefab.transform.localRotation;
        var ls = equipObjectPrefab.transform.localScale;
        GameObject inst = Object.Instantiate( equipObjectPrefab ) as GameObject;
        MagiMeleeWeaponTrail ps = inst.GetComponent<MagiMeleeWeaponTrail>();
        if( ps != null )
        {
            ps.Emit = false;
        }
        // Keyed by the lower-cased bone name. If the bone already has an entry, the new instance
        // is still attached, but equip_ keeps only the first one.
        if( !equip_.ContainsKey( boneName.ToLower() ) )
        {
            equip_.Add( boneName.ToLower(), inst );
        }

        // Setting the parent keeps world placement, so the prefab's local position, rotation and
        // scale saved above are reapplied to place the item at its offset relative to the bone.
        inst.transform.parent = equipFrame;
        inst.transform.localPosition = lp;
        inst.transform.localRotation = lr;
        inst.transform.localScale = ls;
    }

    // ========================================================================================================
    // Recursive Find
    void RecursiveFindDummy( Dictionary<string, Transform> hashDummy, Transform t )
    {
        foreach( Transform child in t )
        {
            // The "dummy_" test is a case-insensitive substring match, but the dictionary key
            // keeps the node's original name. When a name appears twice, the first node found
            // wins.
            if( child.name.ToLower().Contains( "dummy_" ) )
            {
                if( !hashDummy.ContainsKey( child.name ) )
                {
                    hashDummy.Add( child.name, child );
                }
            }
            RecursiveFindDummy( hashDummy, child );
        }
    }

    // ========================================================================================================
    /**@brief ダミーをキャッシュする
     * @date 2012/05/21
     */
    public void InitDummy()
    {
        if( goTransform_ == null )
        {
            goTransform_ = this.transform;
        }
        if( goTransform_ == null )
        {
            return;
        }
        // The cache is replaced on each call. FindDummy and hashDummy see null until the first
        // ready Update calls this.
        dummies_ = new Dictionary<string, Transform>();
        RecursiveFindDummy( dummies_, goTransform_ );
    }

    // ========================================================================================================
    /**@brief ダミー一覧
     * @date 2012/05/21
     */
    public Dictionary<string, Transform> hashDummy
    {
        get
        {
            // Returns the live cache, not a copy.
            return dummies_;
        }
    }

    // ========================================================================================================
    /**@brief ダミーを探す
     */
    public bool FindDummy( string dummy, out Transform t )
    {
        t = null;
        // The lookup is exact and case-sensitive on the node's original name, as stored by
        // RecursiveFindDummy.
        if( dummies_.TryGetValue( dummy, out t ) )
        {
            return true;
        }
        return false;
    }

    // ========================================================================================================
    public VisibilityKey[] GetVisibilityEvents( int layer, int stateNameHash )
    {
        try
        {
            // A missing layer or state throws KeyNotFoundException, which is caught here, so
            // callers get an empty array rather than an exception. ToArray gives a fresh array on
            // each call.
            return visibilityKey_[layer][stateNameHash].ToArray();
        }
        catch
        {
            return new VisibilityKey[0];
        }
    }

    // ========================================================================================================
    void ResetEvent()
    {
        ResetVisibilityEvent();
        ResetMecanimEvent();
    }

    // ========================================================================================================
    void ResetMecanimEvent()
    {
        if( modelTemplate_ == null )
        {
            return;
        }

        // Past the template check, any armed next motion is dropped on every state change or loop
        // wrap.
        nextTransition_ = null;
        nextConditions_ = null;
        hashNextMotion_ = 0;
        nextMotion_ = string.Empty;

        mecanimEvent_.Clear();
        // Events come from layer 0 of the template for the state just entered or restarted.
        MagiMecanimEvent[] events = modelTemplate_.GetEvents( 0, currentBaseState_.nameHash );
        if( events == null )
        {
            return;
        }
        if( events.Length == 0 )
        {
            return;
        }
        else
        {
            mecanimEvent_.AddRange( events );
        }
    }

    // ========================================================================================================
    void ResetVisibilityEvent()
    {
        if( modelTemplate_ == null )
        {
            return;
        }

        visibilityKeyEvent_.Clear();
        VisibilityKey[] visibilities = GetVisibilityEvents( 0, currentBaseState_.nameHash );
        if( visibilities == null )
        {
            return;
        }
        if( visibilities.Length == 0 )
        {
            return;
        }
        visibilityKeyEvent_.AddRange( visibilities );
    }

    // ========================================================================================================
    void EffectProcess()
    {
        List<AttachParentEffect> removes = new List<AttachParentEffect>();
        foreach( var apEffect in effectAttachParent_ )
        {
            // Unity's overloaded null check turns true once the effect object has been destroyed,
            // so finished effects drop out of tracking.
            if( apEffect.igo == null )
            {
                removes.Add( apEffect );
            }
            else
            {
                // Each frame, rotation is rebuilt as the model's local rotation followed by the
                // event euler in self space. Position is point taken from the dummy's local space,
                // and scale is the event scale times the model scale. For example, scale (1,1,1)
                // on a model scaled 2 gives 2.
                apEffect.igo.transform.localRotation = this.transform.localRotation;
                apEffect.igo.transform.Rotate( apEffect.euler, Space.Self );
                apEffect.igo.transform.position = apEffect.dummy.TransformPoint( apEffect.point );
                apEffect.igo.transform.localScale = Vector3.Scale( apEffect.scale, this.transform.localScale );
            }
        }

        foreach( var remove in removes )
        {
            effectAttachParent_.Remove( remove );
        }
    }

    // ========================================================================================================
    /**@brief イベントの呼び出し
     * @param mEvent イベント
     */
    void OnEvent( MagiMecanimEvent mEvent )
    {
        switch( mEvent.DataType )
        {
        case MagiMecanimEvent.EDataType.HitData:
            {
                // parent_ is set to this model before sending. This message requires a receiver.
                mEvent.parent_ = this.transform;
                SendMessage( "OnMecanimEventHitData", mEvent );
            }
            break;
        case MagiMecanimEvent.EDataType.Effect:
            {
                // An effect event without a prefab does nothing.
                if( mEvent.effectData_.effectObject_ == null )
                {
                    break;
                }
                Transform dummy = null;
                // The dummy is found by exact name anywhere under the model. If it is absent, the
                // effect is placed relative to the model root.
                if( !GetTransform( ref dummy, this.transform, mEvent.effectData_.dummy_ ) )
                {
                    dummy = this.transform;
                }
                // Spawn rotation is the model's local rotation times the event euler. Position is
                // the event point transformed from the dummy's local space into world space.
                Quaternion rot = this.transform.localRotation * Quaternion.Euler( mEvent.effectData_.euler_ );
                GameObject igo = Object.Instantiate( mEvent.effectData_.effectObject_, dummy.TransformPoint( mEvent.effectData_.point_ ), rot ) as GameObject;
                // Parenting keeps world placement, so the effect stays where it spawned and does
                // not follow the model unless attachParent_ adds it to effectAttachParent_.
                igo.transform.parent = effectGroup.transform;
                if( igo != null )
                {
                    // HitSphereAfterTime
                    HitSphereAfterTime hsat = igo.GetComponent<HitSphereAfterTime>();
                    if( hsat != null )
                    {
                        // Both components get this model as parent, and the event's hit flag
                        // enables or disables HitSphereAfterTime.
                        hsat.parent = this;
                        hsat.enabled = mEvent.effectData_.effectHitEnable_;
                    }
                    // MoveObjectAndHitSphere
                    MoveObjectAndHitSphere moasph = igo.GetComponent<MoveObjectAndHitSphere>();
                    if( moasph != null )
                    {
                        moasph.parent = this;
                    }
                }
                // Scale is the event scale times the model's local scale, component by component.
                igo.transform.localScale = Vector3.Scale( mEvent.effectData_.scale_, this.transform.localScale );

                // エフェクトにダミー位置を追跡させる
                if( mEvent.effectData_.attachParent_ )
                {
                    AttachParentEffect ape = new AttachParentEffect();
                    ape.igo = igo;
                    ape.point = mEvent.effectData_.point_;
                    ape.euler = mEvent.effectData_.euler_;
                    ape.scale = mEvent.effectData_.scale_;
                    ape.dummy = dummy;
                    effectAttachParent_.Add( ape );
                }
            }
            break;
        case MagiMecanimEvent.EDataType.FunctionCall:
            // Function calls tolerate a missing receiver, unlike hit data and user keys.
            SendMessage(
                mEvent.functionCall_.functionName_,
                mEvent,
                SendMessageOptions.DontRequireReceiver
                );
            break;
        case MagiMecanimEvent.EDataType.CameraShake:
            if( Camera.main == null )
            {
                return;
            }

            // With GameMode None, every model may shake the camera. In NormalMode and InfinityMode
            // only the active player, or a character whose STable marks it as a boss, may do so.
            // Any other mode ignores the event.
            switch( ClientDataManager.Instance.SelectGameMode )
            {
            case ClientDataManager.GameMode.None:
                break;
            case ClientDataManager.GameMode.NormalMode:
            case ClientDataManager.GameMode.InfinityMode:
                if( CharacterManager.Instance.ActivePlayer != null &&
                    CharacterManager.Instance.ActivePlayer.Equals( this.character ) )
                {
                    break;
                }
                if( this.character.STable != null && this.character.STable.isBoss )
                {
                    break;
                }
                return;
            default:
                return;
            }

            CameraRumble cr = Camera.main.GetComponent<CameraRumble>();
            if( cr == null )
            {
                return;
            }
            // Every shake parameter is copied from the event before Shake, overwriting whatever
            // the previous shake set.
            cr.shakeType = mEvent.cameraShake_.shakeType;
            cr.numberOfShakes = mEvent.cameraShake_.numberOfShakes;
            cr.shakeAmount = mEvent.cameraShake_.shakeAmount;
            cr.rotationAmount = mEvent.cameraShake_.rotationAmount;
            cr.distance = mEvent.cameraShake_.distance;
            cr.speed = mEvent.cameraShake_.speed;
            cr.decay = mEvent.cameraShake_.decay;
            cr.guiShakeModifier = mEvent.cameraShake_.guiShakeModifier;
            cr.multiplyByTimeScale = mEvent.cameraShake_.multiplyByTimeScale;
            cr.Shake();
            break;
        case MagiMecanimEvent.EDataType.CameraMove:
            if( Camera.main == null )
            {
                return;
            }

            MagiCameraGame mcg = Camera.main.GetComponent<MagiCameraGame>();
            if( mcg == null )
            {
                return;
            }

            // Same gate as camera shake, checked only after the camera component has been found.
            switch( ClientDataManager.Instance.SelectGameMode )
            {
            case ClientDataManager.GameMode.None:
                break;
            case ClientDataManager.GameMode.NormalMode:
            case ClientDataManager.GameMode.InfinityMode:
                if( CharacterManager.Instance.ActivePlayer != null &&
                    CharacterManager.Instance.ActivePlayer.Equals( this.character ) )
                {
                    break;
                }
                if( this.character.STable != null && this.character.STable.isBoss )
                {
                    break;
                }
                return;
            default:
                return;
            }

            mcg.CameraMove( this.gameObject, mEvent );
            break;
        }
    }

    // ========================================================================================================
    void RecursiveCallVisibility( Transform ob, bool visibility )
    {
        // Only descendants are changed, not ob itself. OnVisibilityKeyEvent sets the keyed node's
        // own renderer separately.
        foreach( Transform child in ob.transform )
        {
            MeshRenderer meshRenderer = child.GetComponent<MeshRenderer>();
            if( meshRenderer != null )
            {
                meshRenderer.renderer.enabled = visibility;
            }
            RecursiveCallVisibility( child, visibility );
        }
    }

    // ========================================================================================================
    void OnVisibilityKeyEvent( VisibilityKey vkEvent )
    {
        // alpha acts as a hard threshold with no partial transparency. For example, 0.15 hides the
        // node and its whole subtree, while 0.25 shows them.
        vkEvent.mr.enabled = vkEvent.alpha > 0.2f;
        RecursiveCallVisibility( vkEvent.t, ( vkEvent.alpha > 0.2f ) );
    }

    // ========================================================================================================
    /**@brief MecanimEvent、VisibilityEvent の再生
     */
    void PlayEvent()
    {
        //------------------------------------------------------------------
        int currentIntTime = (int)currentBaseState_.normalizedTime;
        // This is the fraction within the current loop. At 1.4 it is 0.4, so events at 0.0 and
        // 0.25 fire now while one at 0.6 waits. Fired events are removed, and ChangeState refills
        // the list on the next loop.
        float a = currentBaseState_.normalizedTime - currentIntTime;
        List<MagiMecanimEvent> removes = new List<MagiMecanimEvent>();
        foreach( var ev in mecanimEvent_ )
        {
            if( a >= ev.normalizedTime_ )
            {
                // OnEvent may return early, for example for camera events that fail the gate, but
                // the event is still removed for this pass.
                OnEvent( ev );
                removes.Add( ev );
            }
        }
        foreach( var remove in removes )
        {
            mecanimEvent_.Remove( remove );
        }

        //------------------------------------------------------------------
        List<VisibilityKey> visibilityRemoves = new List<VisibilityKey>();
        // Visibility keys use the same fraction. Keys due in the same call are applied in list
        // order, so a later key decides the final visibility of nodes they share.
        for( int i = 0; i < visibilityKeyEvent_.Count; i++ )
        {
            if( a >= visibilityKeyEvent_[i].normalizedTime )
            {
                OnVisibilityKeyEvent( visibilityKeyEvent_[i] );
                visibilityRemoves.Add( visibilityKeyEvent_[i] );
            }
        }
        foreach( var remove in visibilityRemoves )
        {
            visibilityKeyEvent_.Remove( remove );
        }
    }

    // ========================================================================================================
    /**@brief モーションの設定
     * @param hashMotion モーション名ハッシュ
     * @param motion モーション名
     * @return 処理の成否
     */
    public bool SetCurrentMotion( int hashMotion, string motion, params ModelTemplate.SCondition[] conditions )
    {
        // This does not start the motion itself. It writes conditions as integer Animator
        // parameters, with each value cast to int, and records hashMotion as the motion Process
        // waits for.
        foreach( var cond in conditions )
        {
            animator_.SetInteger( cond.name, (int)cond.value );
        }
        // Clearing crossFade_ lets Process run normally even before the animator reports
        // hashMotion.
        crossFade_ = false;
        currentMotionOn_ = false;
        // The EndTime parameter is reset to 1.0 on every motion change, the same as in Play and
        // CrossFade.
        animator_.SetFloat( "EndTime", 1.0f );
        // Process compares the animator state with this hash to set currentMotionOn_.
        hashCurrentMotion_ = hashMotion;
        currentMotion_ = motion;
        nextTransition_ = null;
        nextConditions_ = null;
        hashNextMotion_ = 0;
        nextMotion_ = string.Empty;

        // 残像を全部消す
        foreach( var child in equip_ )
        {
            var ps = child.Value.GetComponent<MagiMeleeWeaponTrail>();
            if( ps == null )
            {
                continue;
            }
            // WeaponTrailを終了
            ps.Emit = false;
        }

        return true;
    }

    // ========================================================================================================
    /**@brief モーションの設定
     * @param hashMotion モーション名ハッシュ
     * @param motion モーション名
     * @return 処理の成否
     */
    public bool Play( int hashMotion, string motion, params ModelTemplate.SCondition[] conditions )
    {
        // Unlike SetCurrentMotion, this jumps layer 0 straight to hashMotion. An exception from
        // Animator.Play is logged with the motion name, and the bookkeeping below still runs;
        // crossFade_ is not changed.
        if( ! conditions.Length.Equals( 0 ) )
        {
            foreach( var cond in conditions )
            {
                animator_.SetInteger( cond.name, (int)cond.value );
            }
        }
        try
        {
            animator_.Play( hashMotion, 0 );
        }
        catch
        {
            MagiDebug.LogError( string.Format( "animator_.Play. {0}", motion ) );
        }
        currentMotionOn_ = false;
        animator_.SetFloat( "EndTime", 1.0f );
        hashCurrentMotion_ = hashMotion;
        currentMotion_ = motion;
        nextTransition_ = null;
        nextConditions_ = null;
        hashNextMotion_ = 0;
        nextMotion_ = string.Empty;

        // 残像を全部消す
        foreach( var child in equip_ )
        {
            var ps = child.Value.GetComponent<MagiMeleeWeaponTrail>();
            if( ps == null )
            {
                continue;
            }
            // WeaponTrailを終了
            ps.Emit = false;
        }

        return true;
    }

    // ========================================================================================================
    public bool CrossFade( int hashMotion, string motion, float transitionDuration, params ModelTemplate.SCondition[] conditions )
    {
        foreach( var cond in conditions )
        {
            animator_.SetInteger( cond.name, (int)cond.value );
        }
        try
        {
            // Blends over transitionDuration. While the blend runs, the animator may still report
            // the old state, so currentMotionOn_ stays false until it reports hashMotion.
            animator_.CrossFade( hashMotion, transitionDuration );
        }
        catch
        {
            MagiDebug.LogError( string.Format( "animator_.Play. {0}", motion ) );
        }
        currentMotionOn_ = false;
        animator_.SetFloat( "EndTime", 1.0f );
        hashCurrentMotion_ = hashMotion;
        currentMotion_ = motion;
        nextTransition_ = null;
        nextConditions_ = null;
        hashNextMotion_ = 0;
        nextMotion_ = string.Empty;

        // 残像を全部消す
        foreach( var child in equip_ )
        {
            var ps = child.Value.GetComponent<MagiMeleeWeaponTrail>();
            if( ps == null )
            {
                continue;
            }
            // WeaponTrailを終了
            ps.Emit = false;
        }

        return true;
    }

    // ========================================================================================================
    /**@brief 次のモーションへの移行設定
     * @param hashMotoin モーション名ハッシュ
     * @param hashNextMotion 次のモーション名のハッシュ
     * @param nextMotion 次のモーション名
     * @retval true 成功
     * @retval false 失敗
     */
    public bool SetNextMotion( int hashMotoin, int hashNextMotion, string nextMotion, params ModelTemplate.SCondition[] conditions )
    {
        // A transition must exist in layer 0 of the template from hashMotoin under these
        // conditions. Otherwise nothing is armed and false is returned.
        MecanimTransition transition = modelTemplate_.FindTransition( 0, hashMotoin, conditions );
        if( transition == null )
        {
            return false;
        }
        // A second request for the motion already pending returns false and leaves the armed
        // transition as it is.
        if( nextMotion_.Equals( nextMotion ) )
        {
            return false;
        }
        hashNextMotion_ = hashNextMotion;
        nextTransition_ = transition;
        nextConditions_ = conditions;
        nextMotion_ = nextMotion;
        return true;
    }

    // ========================================================================================================
    /**@brief 次モーション終了の通知をリセットする。
     * 
     */
    public void ResetNextMotion()
    {
        // Clears what SetNextMotion armed, so Process stops invoking the callback.
        hashNextMotion_ = 0;
        nextTransition_ = null;
        nextConditions_ = null;
        nextMotion_ = string.Empty;
    }

    // ========================================================================================================
    /**@brief 次モーション用の条件
     */
    public ModelTemplate.SCondition[] NextConditions
    {
        get
        {
            return nextConditions_;
        }
    }

    // ========================================================================================================
    /**@brief WeaponTrailテーブルのロードが完了した時のコールバック
     * @date 2012/05/21
     */
    public void WeaponTrailTableComplateCB( WeaponTrailTable weaponTrail )
    {
        weaponTrailTable_ = weaponTrail;
    }

    // ========================================================================================================
    /**@brief Soundテーブルのロードが完了した時のコールバック
     * @date 2012/05/21
     */
    public void SoundTableComplateCB( SoundTable soundTable )
    {
        PatchManager.OptionInfo optionInfo;
        // The table is kept only when the option can be read and soundOnOff equals 1. Otherwise
        // soundTable_ stays null, and both SoundProcess and PlaySound do nothing.
        if( PatchManager.Instance.GetOption( out optionInfo ) )
        {
            if( optionInfo.soundOnOff.Equals( 1 ) )
            {
                soundTable_ = soundTable;
            }
        }
    }

    // ========================================================================================================
    /**@brief ローカルプレイヤーか
     * @date 2012/05/21
     */
    public bool LocalPlayer
    {
        get
        {
            return localPlayer_;
        }
        set
        {
            localPlayer_ = value;
        }
    }

    // ========================================================================================================
    /**@brief Model全体のスケールを設定します
     * @date 2012/05/23
     */
    public float scale
    {
        get
        {
            return scale_;
        }
        set
        {
            // The uniform scale is written straight to the transform, and OnEvent and
            // EffectProcess then multiply it into effect scales.
            scale_ = value;

            // 3D表示設定
            gameObject.transform.localScale = new Vector3( scale_, scale_, scale_ );
        }
    }

    // ========================================================================================================
    /**@brief モーションの再生速度を設定します
     * @date 2012/05/26
     */
    public float speed
    {
        get
        {
            return speed_;
        }
        set
        {
            speed_ = value;
            if( GameManager.Instance != null )
            {
                // The stored speed is scaled by 2 minus the game speed. A value of 1 stays 1 at
                // game speed 1 and becomes 0.5 at game speed 1.5; the getter returns this adjusted
                // value.
                speed_ *= 2.0f - GameManager.Instance.GetGameSpeed;
            }
            switch( hitPause_ )
            {
            // During a hit pause the animator speed is left alone. Process applies speed_ when the
            // fast phase ends.
            case EHitPauseType.None:
                animator_.speed = speed;
                break;
            case EHitPauseType.Pause:
            case EHitPauseType.fastPlay:
                break;
            }
        }
    }

    // ========================================================================================================
    /**@brief ユーザーイベントの追加
     * @date 2012/06/21
     */
    public void SetUserEventKey( int stateNameHash, SUserEventKey userKey )
    {
        // Keys added for the state currently playing are picked up only at its next ChangeState,
        // when the list is copied.
        if( userEventKeyData_ == null )
        {
            userEventKeyData_ = new Dictionary<int, List<SUserEventKey>>();
        }

        if( !userEventKeyData_.ContainsKey( stateNameHash ) )
        {
            userEventKeyData_[stateNameHash] = new List<SUserEventKey>();
        }

        // Duplicates are allowed, so the same key added twice fires twice per pass.
        userEventKeyData_[stateNameHash].Add( userKey );
    }

    // ========================================================================================================
    /**@brief ヒットポーズの開始
     * @date 2012/06/27
     */
    public void SetPause( float duration )
    {
        // Calling this during a pause restarts it from now with the new duration. Calling it
        // during fastPlay returns to Pause.
        hitPause_ = EHitPauseType.Pause;
        hitPauseEndTime_ = Time.time + duration;
        hitPauseDuration_ = duration;
        // The pause ends only while Process keeps being called, because that is where the phases
        // advance.
        animator_.speed=0.0f;
    }
}

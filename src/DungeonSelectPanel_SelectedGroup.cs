/*
 * Shows the selected normal-mode stage: its title, the boss's name, grade stars and attribute, the
 * basic and extra rewards, and a 3D model of the boss. OpenPanel activates the panel and fills it
 * from the stage table. The boss model loads asynchronously and arrives in LoadPrefabComplateCB,
 * which destroys any earlier model before storing the new one in bossObj. LateUpdate pins that
 * model to bossPos every frame, and ClosePanel destroys it.
 */
using System;
using UnityEngine;
using Magi;

public class DungeonSelectPanel_SelectedGroup : MonoBehaviour
{
    public UILabel titleLb;
    public UILabel bossTitleLb;
    public UILabel bossNameLb;
    public UISprite bossAttributeSp;
    public GameObject bossStarGroup;
    public UISprite[] bossStar;
    public UIDungeonSelectFrameBasicReward basicReward;
    public UIDungeonSelectFrameAddReward addReward;
    public UILabel enterBtnLb;

    public Vector3 bossPos;
    private GameObject bossObj = null;
    private CharacterTableManager.CTable bossTable = null;

    void Awake()
    {
        bossTitleLb.text = MagiStringUtil.GetString( 1103106 );
        enterBtnLb.text = MagiStringUtil.GetString( 2002001 );
        basicReward.InitText();
        addReward.InitText();
    }

    void LateUpdate()
    {
        // Runs after Update, so the model is put back at bossPos each frame whatever moved it
        // during that frame.
        if(bossObj != null){
            bossObj.transform.localPosition = bossPos;
        }
    }

    public void OpenPanel( StageTableManager.CTable stageTable )
    {
        // Activation comes before SetPanel because the model callback discards a model that
        // arrives while the panel is inactive.
        gameObject.SetActive( true );

        SetPanel(stageTable);
    }

    public void ClosePanel()
    {
        DestroyBossObj();
        gameObject.SetActive( false );
    }

    public void OnGameStart()
    {
        // The tutorial's select-event sequence is cleared only while a tutorial is in progress.
        if( TutorialManager.Instance.CheckTutorialProgress )
            TutorialManager.Instance.ClearSelectEventSequence();

        // Forces normal mode, then opens the game-ready screen once the camera fade calls back.
        ClientDataManager.Instance.SelectGameMode = ClientDataManager.GameMode.NormalMode;

        Action cb = () => 
        {
            LobbySceneScriptManager.Instance.OpenGameReady();
        };

        LobbySceneScriptManager.Instance.SetCameraFade( cb );
    }    

    void SetPanel( StageTableManager.CTable stageTable )
    {
        titleLb.text = MagiStringUtil.GetString( stageTable.nDest );

        BossSet(stageTable.bossID);

        //보상
        StageRewardTableManager.SRewardTable table;
        // Rewards are refreshed only when the stage has a reward table entry; otherwise both
        // reward lists keep their previous contents.
        if( StageRewardTableManager.Instance.FindStageRewardTable( stageTable.id, out table ) )
        {            
            basicReward.InitReward( table );
            addReward.SetList( stageTable.id );
        }
    }

    void BossSet( int bossID )
    {
        if( CharacterTableManager.Instance.FindTable (bossID, out bossTable))
        {
            bossNameLb.text = MagiStringUtil.GetString(bossTable.destString);

            // Each star below PlayerMaxGrade is shown when its index is below the boss grade, so
            // bossStar needs at least PlayerMaxGrade entries; grade 3 shows stars 0 to 2.
            for(int i = 0;i < ClientDataManager.Instance.PlayerMaxGrade; i++)
            {
                bossStar[i].gameObject.SetActive(i < bossTable.grade);
            }

            bossAttributeSp.spriteName = CharacterManager.Instance.GetCharacterAttributeSpriteName(bossTable.type);
        }

        // Removes the previous stage's model before requesting the new one.
        DestroyBossObj();

        LoadAssetbundle.LoadPrefabComplateCB charComplate = LoadPrefabComplateCB_Char;        
        CharacterManager.Instance.LoadFromTable(bossTable.id, System.Guid.Empty, string.Empty, charComplate, new object[] { 99 });
    }

    void DestroyBossObj()
    {
        // bossObj is not cleared here; Unity's overloaded == reports a destroyed object as null
        // once destruction takes effect, which the null checks rely on.
        if(bossObj != null){
            UnityEngine.Object.Destroy(bossObj);
            }
    }

    void LoadPrefabComplateCB_Char(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
    {
        if(go == null)
            return;

        // A panel closed while loading must not show the model.
        if(!gameObject.activeInHierarchy)
            return;
        
        GameObject obj = NGUITools.AddChild(LobbySceneScriptManager.Instance.m_Root, go, true);
        // The prefab is scaled up 360 times, and model.scale is derived from that: a prefab scale
        // of 1 and enemyScale[0] of 1 give x 360 and model.scale 360 × 0.18 = 64.8.
        obj.transform.localScale *= 360f;

        Character character = obj.GetComponent<Character>();
        Model model = obj.GetComponent<Model>();
        PlayerController pController = obj.GetComponent<PlayerController>();
        AICharacter aiCharacter = obj.GetComponent<AICharacter>();
        UnityEngine.NavMeshAgent nmAgent =   obj.GetComponent<UnityEngine.NavMeshAgent>();
        CharacterController cController =   obj.GetComponent<CharacterController>();

        float scale = obj.transform.localScale.x;

        model.scale = bossTable.enemyScale[0] * scale * 0.18f;

        obj.transform.localPosition = bossPos;

        // Player, AI, navigation and character controllers are disabled so the model stays a still
        // lobby display.
        if (pController != null) 
        {
            pController.enabled = false;
        }

        if (aiCharacter != null) 
        {
            aiCharacter.enabled = false;
        }

        if (nmAgent != null) 
        {
            nmAgent.enabled = false;
        }

        if (cController != null) 
        {
            cController.enabled = false;
        }

        // Destroying the current model again right before assigning means that when two loads
        // finish, only the latest model remains.
        DestroyBossObj();
        bossObj = obj;

        character.UID = uid;
        character.Name = name;
        // tableName must be a numeric string; Convert.ToInt32 throws otherwise.
        character.tableID = Convert.ToInt32(tableName);
        character.lobbyState = Character.LobbyState.Type_Stay;

        Quaternion rot = Quaternion.identity;
        // Turns the model 180 degrees about the Y axis.
        rot.eulerAngles = new Vector3(0, 180, 0);

        character.transform.rotation = rot;

        // Moves the model onto the layer of the front effect camera.
        StartCoroutine(character.WaitChangeLayer(LobbySceneScriptManager.Instance.m_Front_Effect_Camera.gameObject.layer));
    }

    void OnDestroy()
    {
        titleLb = null;
        bossTitleLb = null;
        bossNameLb = null;
        bossAttributeSp = null;
        bossStarGroup = null;
        bossStar = null;
        basicReward = null;
        addReward = null;
        enterBtnLb = null;

        bossObj = null;
        bossTable = null;
    }
}

using MiniJSON;

/// <summary>
/// E skill property.
/// </summary>
public class ESkillProperty
{
    /// <summary>
    /// The type.
    /// </summary>
    public ESkillType type;

    /// <summary>
    /// The base status.
    /// </summary>
    public ESkillBaseStatus baseStatus;

    /// <summary>
    /// The is team effect.
    /// </summary>
    public bool isTeamEffect;

    /// <summary>
    /// The value.
    /// </summary>
    public float value;

    /// <summary>
    /// The add value.
    /// </summary>
    public float addValue;

    /// <summary>
    /// The use value.
    /// </summary>
    public int useValue;

    /// <summary>
    /// The use add value.
    /// </summary>
    public int useAddValue;

    /// <summary>
    /// The duration time.
    /// </summary>
    public float durationTime;

    /// <summary>
    /// The add level.
    /// </summary>
    public int addLevel;

    /// <summary>
    /// The string identifier.
    /// </summary>
    public int stringID;

    /// <summary>
    /// The effect path.
    /// </summary>
    public string effectPath;

    /// <summary>
    /// Initializes a new instance of the <see cref="ESkillProperty"/> class.
    /// </summary>
    public ESkillProperty() {
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="ESkillProperty"/> class.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="baseStatus">Base status.</param>
    /// <param name="isTeamEffect">If set to <c>true</c> is team effect.</param>
    /// <param name="value">Value.</param>
    /// <param name="addValue">Add value.</param>
    /// <param name="useValue">Use value.</param>
    /// <param name="useAddValue">Use add value.</param>
    /// <param name="durationTime">Duration.</param>
    /// <param name="addLevel">Add level.</param>
    /// <param name="stringID">String identifier.</param>
    /// <param name="effectPath">Effect path.</param>
    public ESkillProperty(ESkillType type, ESkillBaseStatus baseStatus, bool isTeamEffect,
                          float value, float addValue, int useValue, int useAddValue, float durationTime, int addLevel, int stringID, string effectPath)
    {
        this.type = type;
        this.baseStatus = baseStatus;
        this.isTeamEffect = isTeamEffect;
        this.value = value;
        this.addValue = addValue;
        this.useValue = useValue;
        this.useAddValue = useAddValue;
        this.durationTime = durationTime;
        this.addLevel = addLevel;
        this.stringID = stringID;
        this.effectPath = effectPath;
    }

    /// <summary>
    /// Copies every field. CTable uses this so each leveled copy can set its own addLevel without
    /// changing the shared entry.
    /// </summary>
    public ESkillProperty(ESkillProperty property) {
        this.type = property.type;
        this.baseStatus = property.baseStatus;
        this.isTeamEffect = property.isTeamEffect;
        this.value = property.value;
        this.addValue = property.addValue;
        this.useValue = property.useValue;
        this.useAddValue = property.useAddValue;
        this.durationTime = property.durationTime;
        this.addLevel = property.addLevel;
        this.stringID = property.stringID;
        this.effectPath = property.effectPath;
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <value>The value.</value>
    public float GetValue {
        // The value grows by addValue per added level. Example: value 10, addValue 2.5, addLevel 4
        // gives 10 + 2.5 * 4 = 20. With addLevel 0 it is just value.
        get { return value + addValue * addLevel; }
    }

    /// <summary>
    /// Gets the duration.
    /// </summary>
    /// <returns>The duration.</returns>
    /// <param name="character">Character.</param>
    public float GetDuration(Character character) {
        // Only a Level base status extends the duration, using addValue as the per-level step.
        // Example: durationTime 3, addValue 0.5, level 10 gives 3 + 0.5 * 10 = 8. Other base
        // statuses return durationTime unchanged. The conditional reads character.level only in
        // the Level branch, so character is dereferenced only then.
        return durationTime + (baseStatus.Equals(ESkillBaseStatus.Level) ? addValue * character.level : 0);
    }

    /// <summary>
    /// Sets the type.
    /// </summary>
    /// <param name="skillType">Skill type.</param>
    public void SetType(string skillType) {
        // Matching is exact and case-sensitive. Any unlisted string, including empty or null,
        // falls to default and yields None.
        switch (skillType) {
        case "ATTACK":
            type = ESkillType.Attack;
            break;
        case "BLOODSUCKING":
            type = ESkillType.BloodSucking;
            break;
        case "HEAL":
            type = ESkillType.Heal;
            break;
        case "HEAL_MAX_RATIO":
            type = ESkillType.HealMaxRatio;
            break;
        case "REWIND_SKILL_TIME":
            type = ESkillType.Buff_RewindSkillTime;
            break;
        case "SUMMON_TEAM":
            type = ESkillType.SummonTeam;
            break;
        case "SUMMON_MINION":
            type = ESkillType.SummonMinion;
            break;
        case "METAMORPHOSIS":
            type = ESkillType.Metamorphosis;
            break;
        case "INC_ATTACK_SPEED":
            type = ESkillType.Buff_AddAttackSpeed;
            break;
        case "INC_MOVE_SPEED":
            type = ESkillType.Buff_AddMoveSpeed;
            break;
        case "INC_PHYSICAL_ATTACK":
            type = ESkillType.Buff_AddPhysicalAttack;
            break;
        case "INC_PHYSICAL_DEFENSE":
            type = ESkillType.Buff_AddPhysicalDefense;
            break;
        case "INC_MAGIC_ATTACK":
            type = ESkillType.Buff_AddMagicAttack;
            break;
        case "INC_MAGIC_DEFENSE":
            type = ESkillType.Buff_AddMagicDefense;
            break;
        case "INC_CRITICAL":
            type = ESkillType.Buff_AddCritical;
            break;
        case "INC_AVOID":
            type = ESkillType.Buff_AddAvoidChance;
            break;
        case "ADD_SUPERARMOR":
            type = ESkillType.Buff_SuperArmor;
            break;
        case "DEC_ATTACK_SPEED":
            type = ESkillType.Debuff_MinusAttackSpeed;
            break;
        case "DEC_MOVE_SPEED":
            type = ESkillType.Debuff_MinusMoveSpeed;
            break;
        case "DEC_PHYSICAL_ATTACK":
            type = ESkillType.Debuff_MinusPhysicalAttack;
            break;
        case "DEC_PHYSICAL_DEFENSE":
            type = ESkillType.Debuff_MinusPhysicalDefense;
            break;
        case "DEC_MAGIC_ATTACK":
            type = ESkillType.Debuff_MinusMagicAttack;
            break;
        case "DEC_MAGIC_DEFENSE":
            type = ESkillType.Debuff_MinusMagicDefense;
            break;
        case "ADD_STUN":
            type = ESkillType.Debuff_Stun;
            break;
        default:
            type = ESkillType.None;
            break;
        }
    }

    /// <summary>
    /// Sets the state of the base.
    /// </summary>
    /// <param name="status">Status.</param>
    public void SetBaseStatus(string status) {
        // Matching is exact and case-sensitive, and unmatched strings give None. A null status
        // throws, because Equals is called on it.
        if (status.Equals("PHYSICAL")) {
            baseStatus = ESkillBaseStatus.Physical;
        } else if (status.Equals("MAGIC")) {
            baseStatus = ESkillBaseStatus.Magic;
        } else if (status.Equals("LEVEL")) {
            baseStatus = ESkillBaseStatus.Level;
        } else {
            baseStatus = ESkillBaseStatus.None;
        }
    }
}

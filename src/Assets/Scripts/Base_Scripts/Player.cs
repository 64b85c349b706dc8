/*
 * Drives the player character: it reads movement and action input, runs attacks, dashes, blocking
 * and healing as timed coroutines, and applies incoming damage with armor and shield handling.
 * Input callbacks are bound in OnEnable and unbound in OnDisable. Each action coroutine clears its
 * can-flag when it starts and sets it back after a fixed delay, so presses in between are ignored.
 * Equipment is stored twice, as the item definition and as its inventory entry, and equip, unequip
 * and the slot lookups in ManageAttack and takeDamage keep the two together. Trigger callbacks
 * fill per-kind lists of targets in reach, and a melee swing damages all of them at once.
 */
using System.Net.WebSockets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System.Collections;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(CharacterController))]
public class Player:MonoBehaviour,IEntity
{
    /// <summary>
    /// Set from outside this class; while true, ManageAttack ignores attack presses.
    /// </summary>
    public bool crafintMenuOrRefineMenuOn =false;
    private TradingMenuManager tradingMenuManager;
    private AudioManager audioManager;


    /// <summary>
    /// Also set from outside; while true, attacks are suppressed the same way.
    /// </summary>
    public bool playsMinigame = false;

    /// <summary>
    /// Weapon model instances spawned into a hand only for the length of an attack animation;
    /// destroyed when the swing or shot ends, or on death.
    /// </summary>
    private GameObject sword;
    private GameObject spear;
    private GameObject bow;
    
    [SerializeField] private Transform RightPalm;
    [SerializeField] private Transform leftPalm;
    [SerializeField] private Animator animator;
    private CharacterController _characterController;

    [SerializeField] private InputActionReference movement;
    [SerializeField] private InputActionReference mousePosition;
    [SerializeField] private InputActionReference dashButton;
    [SerializeField] private InputActionReference attackButton;
    [SerializeField] private InputActionReference UseMeleeWeapon;
    [SerializeField] private InputActionReference UseRangeWeapon;
    [SerializeField] private InputActionReference UseShield;
    [SerializeField] private InputActionReference Heal;
    [SerializeField] private GameObject arrowGameObject;
    [SerializeField] private GameObject  PlayerCorpse;

    [SerializeField] private GameObject swordModel;
    [SerializeField] private GameObject spearModel;
    [SerializeField] private GameObject BowModel;
    [SerializeField] private Item arrowItem;
    
    private Vector2 movementInput;
    private Vector2 mouseInput;

    /// <summary>
    /// Used for walking, scaled by 1.5 in movePlayer, and as the downward pull applied in Update
    /// while the player stands still.
    /// </summary>
    public float speed = 20.0f;
    private float rotationSpeed = 10f;

    /// <summary>
    /// Kept between 0 and 100; the slider shows 1 - HP/100, so HP 75 displays 0.25.
    /// </summary>
    public float HP=100;

   
    /// <summary>
    /// Skill values accumulate through the upgrade methods, and the levels change when a value
    /// crosses 1.0 and 2.0.
    /// </summary>
    public Constants.SkillLevel gatheringSkillLevel;
    public float gatheringSkillValue;
    public Constants.SkillLevel craftingSkillLevel;
    public float craftingSkillValue;

    [SerializeField] private Canvas playerCanvas;
    public Slider HPslider;
    /// <summary>
    /// Item definitions used for stats and type checks; itemModifier is damage for weapons, block
    /// seconds for shields and a damage-reduction percent for armor.
    /// </summary>
    public UsableItem equippedMeleeWeapon;
    public UsableItem equippedRangedWeapon;
    public UsableItem equippedShield;
    public UsableItem equippedArmor;
    
    /// <summary>
    /// Inventory entries matching the definitions above; their Decay result decides when a piece
    /// breaks and is unequipped.
    /// </summary>
    public InventoryItem equippedMeleeWeaponItem;
    public InventoryItem equippedRangedWeaponItem;
    public InventoryItem equippedShieldItem;
    public InventoryItem equippedArmorItem;

    private bool canDash = true;
    private bool dashing = false;
    /// <summary>
    /// Seconds after a dash ends before another dash is allowed.
    /// </summary>
    private float dashCooldown = 10f;

    /// <summary>
    /// Targets currently touching this object's trigger, filled by OnTriggerEnter and emptied by
    /// OnTriggerExit, by kills in AttackMelle and on death.
    /// </summary>
    private List<EnemyManager> enemiesToHit = new List<EnemyManager>();
    private List<AnimalManager> animalsToHit = new List<AnimalManager>();
    private List<NativeManager> nativesToHit = new List<NativeManager>();
    /// <summary>
    /// Its size is set per melee weapon in equip, which changes which targets enter the hit lists.
    /// </summary>
    private BoxCollider attackCollider;

    private bool canAttack = true;
    /// <summary>
    /// Both attack coroutines wait 0.303 s and then attackCooldown - 0.303 s after the hit, so the
    /// gap from the hit to re-enabling attacks equals attackCooldown.
    /// </summary>
    private float attackCooldown = 1f;

    /// <summary>
    /// Chooses which weapon an attack uses; set by the two ChangeWeapon handlers and by equip.
    /// </summary>
    private Constants.EquippedWeaponType equippedWeaponType;
    
    private bool isDefending;
    private bool canDefend =true;
    /// <summary>
    /// Overwritten with the shield's itemModifier when a shield is equipped.
    /// </summary>
    private float defendDuration = 2f;
    private float defendCooldown = 6f;
    
    [SerializeField]private InventoryManager inventoryManager;
    private Notificationmanager notificationmanager;

    public GameObject meleeEquipSlot;
    public GameObject rangeEquipSlot;
    public GameObject shieldEquipSlot;
    public GameObject armorEquipSlot;

    public int money;

    /// <summary>
    /// True while HealAnimation runs; it stops walking and blocks a second heal from starting.
    /// </summary>
    private bool drinking;

    /// <summary>
    /// Caches components and scene managers, logs any that are missing, starts both skills at
    /// Inexperienced and syncs the HP slider. The slider is the first Slider found among the
    /// children.
    /// </summary>
    void Start()
    {
        _characterController = GetComponent<CharacterController>();
        gatheringSkillLevel = Constants.SkillLevel.Inexperienced;
        craftingSkillLevel = Constants.SkillLevel.Inexperienced;
        HPslider = GetComponentInChildren<Slider>();
        if (!HPslider)
        {
            Debug.LogError("HPslider not found");
        }

        attackCollider = GetComponent<BoxCollider>();
        if (!attackCollider)
        {
            Debug.LogError("attackCollider not found");
        }

        audioManager = FindObjectOfType<AudioManager>();
        if (!audioManager)
        {
            Debug.LogError("audioManager not found");
        }

        notificationmanager = FindObjectOfType<Notificationmanager>();
        if (!notificationmanager)
        {
            Debug.LogError("notificationmanager not found");
        }
        
        tradingMenuManager = FindObjectOfType<TradingMenuManager>();
        if (!tradingMenuManager)
        {
            Debug.LogError("tradingMenuManager not found");
        }
        
        HPslider.gameObject.SetActive(true);
        // With the starting HP of 100 this sets the slider to 0.
        HPslider.value = 1 - (HP / 100);
    }

    
    void Update()
    {
        movementInput = movement.action.ReadValue<Vector2>();
        
        // Zero input or drinking falls through to the idle branch.
        if(movementInput!=new Vector2(0,0) && !drinking)
        {
            movePlayer();
            animator.SetBool("IsWalking", true);
        }
        else
        {
            // Applies only downward motion so the controller keeps settling onto the ground while
            // idle; at speed 20 and 60 fps that is about 0.33 units per frame.
            _characterController.Move(new Vector3( 0,-1 * speed * Time.deltaTime , 0));
            animator.SetBool("IsWalking", false);
        }
    }

    /// <summary>
    /// Re-enables all three actions at once; any cooldown coroutine still running will set its flag
    /// to true again when it finishes.
    /// </summary>
    public void ResetActions()
    {
        canAttack = true;
        canDefend = true;
        canDash = true;
    }

    private void OnEnable()
    {
        dashButton.action.performed += ManageDash;
        dashButton.action.Enable();
        
        attackButton.action.performed += ManageAttack;
        attackButton.action.Enable();
        
        UseMeleeWeapon.action.performed += ChangeWeaponMelee;
        UseMeleeWeapon.action.Enable();
        
        UseRangeWeapon.action.performed += ChangeWeaponRange;
        UseRangeWeapon.action.Enable();
        
        UseShield.action.performed += ManageDefence;
        UseShield.action.Enable();
        
        Heal.action.performed += HandleHealPlayer;
        Heal.action.Enable();
    }


    void HandleHealPlayer(InputAction.CallbackContext context)
    {
        if (!drinking)
            StartCoroutine(HealAnimation());
    }

    /// <summary>
    /// Plays the drinking animation and, after 1 s, adds inventoryManager.healPlayer() to HP and
    /// clamps it at 100, so HP 80 plus 30 becomes 100. The flags clear 0.5 s later, so one heal
    /// takes 1.5 s.
    /// </summary>
    IEnumerator HealAnimation()
    {
        drinking = true;
        animator.SetBool("isDrinking",true);
        yield return new WaitForSeconds(1f);
        
        this.HP += inventoryManager.healPlayer();
        if(this.HP > 100)
        {
            HP = 100;
        }
        HPslider.value =1- (HP / 100);
        yield return new WaitForSeconds(0.5f);
        animator.SetBool("isDrinking",false);
        drinking = false;
    }

    void ManageDefence(InputAction.CallbackContext context)
    {
        if(canDefend && equippedShield!=null)
            StartCoroutine(Defend());
    }

    /// <summary>
    /// Blocks for defendDuration seconds, during which takeDamage takes no HP. The 6 s cooldown
    /// only starts after the block ends, so a new block is possible defendDuration + 6 s after the
    /// last one began.
    /// </summary>
    IEnumerator Defend()
    {
        canDefend = false;
        isDefending = true;
        animator.SetBool("IsDefending",true);
        yield return new WaitForSeconds(defendDuration);
        animator.SetBool("IsDefending",false);
        isDefending = false;
        StartCoroutine(DefendCooldown());
    }

    IEnumerator DefendCooldown()
    {
        yield return new WaitForSeconds(defendCooldown);
        canDefend = true;
    }

    /// <summary>
    /// Switches only when a melee weapon is equipped; otherwise the current weapon type is kept.
    /// </summary>
    void ChangeWeaponMelee(InputAction.CallbackContext context)
    {
        if(equippedWeaponType!=Constants.EquippedWeaponType.Melee
           && equippedMeleeWeapon!= null)
            equippedWeaponType = Constants.EquippedWeaponType.Melee;
    }

    void ChangeWeaponRange(InputAction.CallbackContext context)
    {
        if (equippedWeaponType != Constants.EquippedWeaponType.Range
            && equippedRangedWeapon != null)
        {
            equippedWeaponType = Constants.EquippedWeaponType.Range;
        }
    }

    /// <summary>
    /// Handles an attack press. Missing equipment fields are first filled from the children of the
    /// equip slots, so a weapon sitting in a slot is used even when the fields are empty. The
    /// attack then runs only if no menu, minigame, inventory or trading screen is open and the
    /// cooldown has passed.
    /// </summary>
    void ManageAttack(InputAction.CallbackContext context)
    {
        if (!equippedMeleeWeaponItem)
        {
            equippedMeleeWeaponItem = meleeEquipSlot.GetComponentInChildren<InventoryItem>();
        }

        if (equippedMeleeWeaponItem && !equippedMeleeWeapon)
        {
            equippedMeleeWeapon = (UsableItem)equippedMeleeWeaponItem.item;
        }

        if (!equippedRangedWeaponItem)
        {
            equippedRangedWeaponItem = rangeEquipSlot.GetComponentInChildren<InventoryItem>();
        }

        if (equippedRangedWeaponItem && !equippedRangedWeapon)
        {
            equippedRangedWeapon = (UsableItem)equippedRangedWeaponItem.item;
        }
        
        if (canAttack
            &&!crafintMenuOrRefineMenuOn
            && !playsMinigame
            &&!inventoryManager.inventoryVisible
            && !tradingMenuManager.TradingMenuObject.activeSelf
            &&!context.control.ToString().Contains("VirtualMouse"))
        {
            if (equippedWeaponType == Constants.EquippedWeaponType.Melee
                 && equippedMeleeWeapon != null)
            {
                canAttack = false;
                animator.SetBool("isAttacking", true);
                // The hand model is picked from the weapon's name; a name with neither word starts
                // the swing with no model spawned.
                if (equippedMeleeWeapon.name.Contains("sword") || equippedMeleeWeapon.name.Contains("Sword"))
                {
                    sword = Instantiate(swordModel, RightPalm);
                }
                else if (equippedMeleeWeapon.name.Contains("spear") || equippedMeleeWeapon.name.Contains("Spear"))
                {
                    spear = Instantiate(spearModel, RightPalm);
                }
                
                StartCoroutine(AttackMelle());
            }
            else if (equippedWeaponType == Constants.EquippedWeaponType.Range
                && equippedRangedWeapon != null
                && inventoryManager.GetItemTotalCount(arrowItem)>0)
            {
                canAttack = false;
                animator.SetBool("IsFiring",true);
                bow = Instantiate(BowModel, leftPalm);
                StartCoroutine(AttackRanged());
            }
        }
    }

    /// <summary>
    /// After a 0.3 s wind-up it consumes one arrow and spawns it 2 units in front of the player,
    /// moving at 30 units/s along the facing. It gives the arrow the bow's itemModifier as damage
    /// and this object as archer. The shot takes 0.3 + 0.303 + 0.697 = 1.3 s with the default 1 s
    /// cooldown.
    /// </summary>
    IEnumerator AttackRanged()
    {
        audioManager.PlaySound("bowFire");
        yield return new WaitForSeconds(0.3f);
        inventoryManager.RemoveItemRecursive(arrowItem,1,0);
        GameObject arrow = Instantiate(arrowGameObject);
        arrow.transform.position = transform.position + transform.forward *2;
        ArrowManager arrowScript = arrow.GetComponentInChildren<ArrowManager>();
        if (arrowScript)
        {
            arrowScript.damage = equippedRangedWeapon.itemModifier;
            arrowScript.rigidb.velocity = transform.forward * 30f;
            arrowScript.archer = gameObject;
        }

      
        // The bow wears on every shot; when Decay returns true, the bow is unequipped.
        if (equippedRangedWeaponItem.Decay())
        {
            unequip(equippedRangedWeapon);
        }
        
        yield return new WaitForSeconds(0.303f);
        animator.SetBool("IsFiring", false);
        
        if (bow)
        {
            Destroy(bow);
            bow = null;
        }
        
        yield return new WaitForSeconds(attackCooldown-0.303f);
        canAttack = true;
    }
    
    

    /// <summary>
    /// The hit lands 0.73 s into the swing, and every target in the three lists takes the weapon's
    /// itemModifier damage. With the default cooldown the whole swing takes 0.73 + 0.303 + 0.697 =
    /// 1.73 s.
    /// </summary>
    IEnumerator AttackMelle()
    {
        yield return new WaitForSeconds(0.73f);
        audioManager.PlaySound(Constants.swordHitsounds[UnityEngine.Random.Range(0,Constants.swordHitsounds.Count)]);
        int swordDamage = equippedMeleeWeapon.itemModifier;
        bool hitSomething=false;
        for (int i=0;i<enemiesToHit.Count;i++)
        {
            // HP is read before the hit so the code can tell afterwards whether this blow was
            // expected to kill.
            float enemyHP = enemiesToHit[i].HP;
            enemiesToHit[i].takeDamage(swordDamage, gameObject);
            hitSomething = true;
            // A killed target is removed and i steps back so the element shifted into slot i is
            // not skipped. For [A, B] with A killed, i goes 0 → -1 → 0 and B is hit next.
            if (swordDamage >= enemyHP)
            {
                enemiesToHit.Remove(enemiesToHit[i]);
                i--;
            }
        }

        for (int i = 0; i < animalsToHit.Count; i++)
        {
            float animalHP = animalsToHit[i].HP;
            animalsToHit[i].takeDamage(swordDamage,gameObject);
            hitSomething = true;
            if (swordDamage >= animalHP)
            {
                animalsToHit.Remove(animalsToHit[i]);
                i--;
            }
        }
        
        for (int i = 0; i < nativesToHit.Count; i++)
        {
            float nativeHP = nativesToHit[i].HP;
            nativesToHit[i].takeDamage(swordDamage, gameObject);
            hitSomething = true;
            if (swordDamage >= nativeHP)
            {
                nativesToHit.Remove(nativesToHit[i]);
                i--;
            }
        }

        // The melee weapon wears only when at least one target was in range.
        if (hitSomething && equippedMeleeWeaponItem && equippedMeleeWeaponItem.Decay())
        {
            unequip(equippedMeleeWeapon);
        }
        
        yield return new WaitForSeconds(0.303f);
        animator.SetBool("isAttacking", false);

        if (sword)
        {
            Destroy(sword);
            sword = null;
        }

        if (spear)
        {
            Destroy(spear);
            spear = null;
        }
        
        yield return new WaitForSeconds(attackCooldown-0.303f);
        canAttack = true;
    }

    /// <summary>
    /// Mirrors OnEnable, so handlers do not stack when the object is enabled again, for example
    /// after the deactivation on death.
    /// </summary>
    private void OnDisable()
    {
        dashButton.action.performed -= ManageDash;
        dashButton.action.Disable();
        
        attackButton.action.performed -= ManageAttack;
        attackButton.action.Disable();
        
        UseMeleeWeapon.action.performed -= ChangeWeaponMelee;
        UseMeleeWeapon.action.Disable();
        
        UseRangeWeapon.action.performed -= ChangeWeaponRange;
        UseRangeWeapon.action.Disable();
        
        UseShield.action.performed -= ManageDefence;
        UseShield.action.Disable();
        
        Heal.action.performed -= HandleHealPlayer;
        Heal.action.Disable();
    }
    
    /// <summary>
    /// Stores the item by its type and returns false for null or for a type outside the four
    /// handled ones. A null inventoryItem is replaced by the InventoryItem found in the matching
    /// equip slot.
    /// </summary>
    public bool equip(UsableItem usableItem, InventoryItem inventoryItem)
    {
        bool isEquipSuccessful=false;
        if (usableItem != null)
        {
            if (usableItem.usableItemType == Constants.UsableItemType.MeleeWeapon)
            {
                equippedMeleeWeapon = usableItem;
                equippedMeleeWeaponItem = inventoryItem;
                if (inventoryItem == null)
                {
                    equippedMeleeWeaponItem = meleeEquipSlot.GetComponentInChildren<InventoryItem>();
                }

                // Resizes the attack trigger for the weapon: the spear box is 3.02 deep on local z
                // against 0.80 for the sword, so it reaches much farther.
                if (usableItem.name.Contains("Sword"))
                {
                    attackCollider.size =new Vector3(1.67522f,0.9911696f,0.8015862f);
                }
                else if(usableItem.name.Contains("Spear") )
                {
                    attackCollider.size = new Vector3(1.3769138f,0.9911696f,3.021358f);
                }
                
                isEquipSuccessful = true;
                // The new weapon becomes active only if no ranged weapon is held; otherwise the
                // current weapon type stays.
                if (equippedRangedWeapon == null)
                {
                    equippedWeaponType = Constants.EquippedWeaponType.Melee;
                }
            }
            else if (usableItem.usableItemType == Constants.UsableItemType.RangedWeapon)
            {
                equippedRangedWeapon = usableItem;
                equippedRangedWeaponItem = inventoryItem;
                if (inventoryItem == null)
                {
                    equippedRangedWeaponItem = rangeEquipSlot.GetComponentInChildren<InventoryItem>();
                }
                
                isEquipSuccessful = true;
                if (equippedMeleeWeapon == null)
                {
                    equippedWeaponType = Constants.EquippedWeaponType.Range;
                }
                
            }
            else if (usableItem.usableItemType == Constants.UsableItemType.Shield)
            {
                equippedShield = usableItem;
                equippedShieldItem = inventoryItem;
                if (inventoryItem == null)
                {
                    equippedShieldItem = shieldEquipSlot.GetComponentInChildren<InventoryItem>();
                }
                
                isEquipSuccessful = true;
                // The shield's modifier becomes the block length in seconds, so a modifier of 3
                // blocks for 3 s.
                defendDuration = usableItem.itemModifier;
            }
            else if (usableItem.usableItemType == Constants.UsableItemType.Armor)
            {
                equippedArmor = usableItem;
                equippedArmorItem = inventoryItem;
                if (inventoryItem == null)
                {
                    equippedArmorItem = armorEquipSlot.GetComponentInChildren<InventoryItem>();
                }
                
                isEquipSuccessful = true;
            }
        }

        return isEquipSuccessful;
    }

    /// <summary>
    /// Clears both references for the item's slot. equippedWeaponType is left as it is, and the
    /// null checks in ManageAttack stop attacks with the cleared weapon.
    /// </summary>
    public void unequip(UsableItem usableItem)
    {
        if (usableItem.usableItemType == Constants.UsableItemType.MeleeWeapon)
        {
            equippedMeleeWeapon = null;
            equippedMeleeWeaponItem = null;
        }
        else if (usableItem.usableItemType == Constants.UsableItemType.RangedWeapon)
        {
            equippedRangedWeapon = null;
            equippedRangedWeaponItem = null;
        }
        else if (usableItem.usableItemType == Constants.UsableItemType.Shield)
        {
            equippedShield = null;
            equippedShieldItem = null;
        }
        else if (usableItem.usableItemType == Constants.UsableItemType.Armor)
        {
            equippedArmor = null;
            equippedArmorItem = null;
        }
    }

    void ManageDash(InputAction.CallbackContext context)
    {
        if(canDash)
            StartCoroutine(Dash());
    }
    
    /// <summary>
    /// Moves the player 5 units forward over 0.25 s. Each frame it moves by the gap between the
    /// interpolated point and the current position, with y held so the dash stays horizontal. The
    /// dashing flag stops movePlayer meanwhile, and the next dash waits a further 10 s.
    /// </summary>
    IEnumerator Dash()
    {
        animator.SetBool("IsDashing",true);
        canDash = false;
        dashing = true;
        Vector3 startPosition = transform.position;
        Vector3 dashTarget = transform.position + transform.forward * 5f;

        float elapsedTime = 0f;
        float dashDuration = 0.25f;

        while (elapsedTime < dashDuration)
        {
            Vector3 newPosition = Vector3.Lerp(startPosition, dashTarget, elapsedTime / dashDuration);
            newPosition.y = transform.position.y;
            _characterController.Move(newPosition - transform.position);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        dashing = false;
        animator.SetBool("IsDashing",false);
        yield return new WaitForSeconds(dashCooldown);
        canDash = true;
    }

    /// <summary>
    /// The pain sound plays on every hit, including a blocked one.
    /// </summary>
    public void takeDamage(int damage, GameObject attacker)
    {
        audioManager.PlaySound(Constants.painSounds[UnityEngine.Random.Range(0,Constants.painSounds.Count)]);
        if(!isDefending)
        {
            // Raw damage below HP. Armor removes itemModifier percent of it: 20 damage with a
            // modifier of 25 costs 15 HP, and the armor then wears once.
            if (damage < HP)
            {
                if (equippedArmor != null)
                {
                    HP -= damage - damage*(equippedArmor.itemModifier/100f);
                    if (!equippedArmorItem)
                    {
                        equippedArmorItem = armorEquipSlot.GetComponentInChildren<InventoryItem>();
                    }

                    if (equippedArmorItem && equippedArmorItem.Decay())
                    {
                        unequip(equippedArmor);
                    }
                }
                else
                {
                    HP -= damage;
                }
                
                HPslider.value = 1 - (HP / 100);
            }
            else
            {
                // Raw damage would kill, but armor can still save the player: with HP 10, 12
                // damage and a modifier of 25, 9 is taken and 1 HP remains.
                if (equippedArmor != null && damage - damage * (equippedArmor.itemModifier / 100f)  < HP)
                {
                    HP -= damage - damage*(equippedArmor.itemModifier/100f);
                    if (!equippedArmorItem)
                    {
                        equippedArmorItem = armorEquipSlot.GetComponentInChildren<InventoryItem>();
                    }

                    if (equippedArmorItem && equippedArmorItem.Decay())
                    {
                        unequip(equippedArmor);
                        
                    }
                }
                else
                {
                    // Death: a corpse is spawned at the player's position.
                    audioManager.PlaySound(Constants.deathSounds[UnityEngine.Random.Range(0,Constants.deathSounds.Count)]);
                    GameObject corpse = Instantiate(PlayerCorpse);
                    corpse.transform.position = transform.position;
                    CorpseManager corpseManager = corpse.GetComponent<CorpseManager>();
                    if (corpseManager)
                    {
                        if (sword)
                        {
                            Destroy(sword);
                            sword = null;
                        }

                        if (spear)
                        {
                            Destroy(spear);
                            spear = null;
                        }
                        
                        if (bow)
                        {
                            Destroy(bow);
                            bow = null;
                        }
            
                        // The corpse receives the inventory items, every equipped piece, this
                        // object and the money, and the player's own copies are then cleared.
                        // Deactivating the object also runs OnDisable, which unbinds the input.
                        corpseManager.items = inventoryManager.GetItems(true);
                        corpseManager.weaponMelee = equippedMeleeWeapon;
                        corpseManager.weaponMeleeItem =equippedMeleeWeaponItem;
                        corpseManager.weaponRange = equippedRangedWeapon;
                        corpseManager.weaponRangeItem =equippedRangedWeaponItem;
                        corpseManager.armor=equippedArmor;
                        corpseManager.armorItem=equippedArmorItem;
                        corpseManager.shield=equippedShield;
                        corpseManager.shieldItem=equippedShieldItem;
                        corpseManager.player = gameObject;
                        corpseManager.moneyCount = money;
            
            
                        money = 0;
                        equippedArmor = null;
                        equippedMeleeWeapon = null;
                        equippedRangedWeapon = null;
                        equippedShield = null;
            
                        enemiesToHit.Clear();
                        animalsToHit.Clear();
                        nativesToHit.Clear();
                        inventoryManager.ResetEquipSlots();
            
                        gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // While blocking, no HP is lost; the shield wears instead and is unequipped once its
            // Decay returns true.
            if (!equippedShieldItem)
            {
                equippedShieldItem = shieldEquipSlot.GetComponentInChildren<InventoryItem>();
            }

            if (equippedShieldItem && equippedShieldItem.Decay())
            {
                unequip(equippedShield);
            }
        }
    }


    /// <summary>
    /// Adds to the skill value and raises the level at 1.0 and 2.0. The level checks keep the
    /// notice from repeating: from 0.6, adding 0.5 gives 1.1 and Proficient, and a jump straight
    /// past 2.0 goes directly to Masterful.
    /// </summary>
    public void upgradeGatheringSkill(float value)
    {
        gatheringSkillValue += value;
        if (gatheringSkillValue >= 1.0f && gatheringSkillValue < 2.0f 
                                        && gatheringSkillLevel != Constants.SkillLevel.Proficient)
        {
            notificationmanager.Notify("Gathering skill upgraded to Proficient!");
            gatheringSkillLevel = Constants.SkillLevel.Proficient;
        }
        else if (gatheringSkillValue >= 2.0f 
                 && gatheringSkillLevel != Constants.SkillLevel.Masterful)
        {
            notificationmanager.Notify("Gathering skill upgraded to Masterful!");
            gatheringSkillLevel = Constants.SkillLevel.Masterful;
        }
    }
    
    public void upgradeCraftingSkill(float value)
    {
        craftingSkillValue += value;
        if (craftingSkillValue >= 1.0f && craftingSkillValue < 2.0f 
                                        && craftingSkillLevel != Constants.SkillLevel.Proficient)
        {
            notificationmanager.Notify("Crafting skill upgraded to Proficient!");
            craftingSkillLevel = Constants.SkillLevel.Proficient;
        }
        else if (craftingSkillValue >= 2.0f 
                 && craftingSkillLevel != Constants.SkillLevel.Masterful)
        {
            notificationmanager.Notify("Crafting skill upgraded to Masterful!");
            craftingSkillLevel = Constants.SkillLevel.Masterful;
        }
    }

    /// <summary>
    /// Moves by the input with a constant -1 on y for gravity, at speed × 1.5 per second. The move
    /// and rotation are skipped for any frame whose predicted position lies more than 170 units
    /// from the island center.
    /// </summary>
    private void movePlayer()
    {
        if (!dashing)
        {
            Vector3 movement = new Vector3(movementInput.x, -1, movementInput.y);
            if (Vector3.Distance(Constants.IslandCenterCoord, transform.position + movement * speed * 1.5f * Time.deltaTime) <= 170f)
            {
                _characterController.Move(movement * speed * 1.5f * Time.deltaTime);
            
                // Input (1, 0) gives a target angle of 90°. Slerp turns the player a fraction of
                // 10 × deltaTime toward it each frame, about 0.16 at 60 fps.
                float targetAngle = Mathf.Atan2(movementInput.x, movementInput.y) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Slerp(transform.rotation,Quaternion.Euler(0f, targetAngle, 0f), rotationSpeed * Time.deltaTime);
            }
        }
    }
    
    /// <summary>
    /// Finds the target component from the collider's tag; the Contains check keeps each target
    /// listed once, so a swing hits it only once.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Enemy")
        {
            EnemyManager enemy = other.gameObject.GetComponent<EnemyManager>();
            if (enemy && !enemiesToHit.Contains(enemy))
            {
                enemiesToHit.Add(enemy);
            }
        }
        else if (other.tag == "Animal")
        {
            AnimalManager animal = other.gameObject.GetComponent<AnimalManager>();
            if (animal && !animalsToHit.Contains(animal))
            {
                animalsToHit.Add(animal);
            }
        }
        else if (other.tag == "Native")
        {
            NativeManager native = other.gameObject.GetComponent<NativeManager>();
            if (native && !nativesToHit.Contains(native))
            {
                nativesToHit.Add(native);
            }
        }
    }

    /// <summary>
    /// Removes a target from its list when it leaves the trigger, so only targets still in reach
    /// are hit.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Enemy")
        {
            EnemyManager enemy = other.gameObject.GetComponent<EnemyManager>();
            if (enemy && enemiesToHit.Contains(enemy))
            {
                enemiesToHit.Remove(enemy);
            }
        }
        else if (other.tag == "Animal")
        {
            AnimalManager animal = other.gameObject.GetComponent<AnimalManager>();
            if (animal && animalsToHit.Contains(animal))
            {
                animalsToHit.Remove(animal);
            }
        }
        else if (other.tag == "Native")
        {
            NativeManager native = other.gameObject.GetComponent<NativeManager>();
            if (native && nativesToHit.Contains(native))
            {
                nativesToHit.Remove(native);
            }
        }
    }
}

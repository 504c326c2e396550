/*
 * A ScriptableObject that bundles references to the player's manager, technologies, craft queue
 * and travel controller. It exposes their operations as single calls, so other assets and UI can
 * reach the player through one shared object. Almost every method forwards straight to
 * playerManager or playerTechnologies, so those references must be assigned before use. It also
 * holds the current attack animation and instrument type, reset to Hand whenever the asset is
 * enabled, and the amount passed to the last ChangeExp call.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PlayerStats/AllStats")]
public class PlayerStatsSO : ScriptableObject {
    /// <summary>
    /// Most methods here forward to this reference, and IsPlayerDie is the only one that checks it
    /// for null.
    /// </summary>
    public PlayerManager playerManager;
    public PlayerTechnologies playerTechnologies;
    public CraftQueueController craftQueueController;
    public TravelController travelController;
    [HideInInspector]
    //Количество экспы, которое выдаст уровень
    public int addExp;
    /// <summary>
    /// Written by SetAttackAnimation and reset to Hand in OnEnable.
    /// </summary>
    public AttackAnimation attackAnimation;
    public InstrumentType instrumentType;
    private void OnEnable() {
        // Unity calls OnEnable when the asset is loaded, so each load starts with bare-hand
        // animation and instrument.
        attackAnimation = AttackAnimation.Hand;
        instrumentType = InstrumentType.Hand;
    }
    public void SetAttackAnimation(AttackAnimation attackAnim) {
        attackAnimation = attackAnim;
        // Only Rifle and Spear turn the in-hand flag on. Every other listed value, including Hand,
        // Bow and both shield variants, turns it off, and an unlisted value leaves the animator
        // untouched while the field still changes.
        switch (attackAnimation)
        {
            case AttackAnimation.Hand:
                playerManager.playerAnimationController.HasItemInHandDisable();
                break;
            case AttackAnimation.Bow:
                playerManager.playerAnimationController.HasItemInHandDisable();
                break;
            case AttackAnimation.Pistolet:
                playerManager.playerAnimationController.HasItemInHandDisable();
                break;
            case AttackAnimation.Rifle:
                playerManager.playerAnimationController.HasItemInHandEnable();
                break;
            case AttackAnimation.Spear:
                playerManager.playerAnimationController.HasItemInHandEnable();
                break;
            case AttackAnimation.Sword:
                playerManager.playerAnimationController.HasItemInHandDisable();
                break;
            case AttackAnimation.SpearAndShield:
                playerManager.playerAnimationController.HasItemInHandDisable();
                break;
            case AttackAnimation.SwordAndShield:
                playerManager.playerAnimationController.HasItemInHandDisable();
                break;                
            default:
                break;
        }
    }

    //Проверка на разработчика
    public bool IsDeveloper(){
        // Reads the developer flag from the manager's current stats; no manager call is made.
        return playerManager.currentPlayerStats.isDeveloper;
    }

    public void NewSession() {
        playerManager.NewSession();
    }
    //Если игрок новый на этом острове, он его добавит
    public void TryAddIsland(string _islandName){
        playerManager.AddTraveleIsland(_islandName);
    }
    public bool IsIslandTraveled(string _islandName) {
        return playerManager.IsIslandTraveled(_islandName);
    }

    public void TakeDamage(int damage, string assasin, bool isDecrement = false) {
        // Passes the attacker name and isDecrement through unchanged. CahngeHP makes the same call
        // without that flag, which is the only difference between them.
        playerManager.ChangePlayerHP(damage, assasin, isDecrement);
    }
    public void ChangeGoldCoin(int change) {
        playerManager.ChangeGoldCoin(change);
    }
    //Увеличит ХП
    public void CahngeHP(int _difference, string _assasin){
        playerManager.ChangePlayerHP(_difference, _assasin);
    }

    //Увеличит сытость
    public void ChangeSatiety(int satiety){
        playerManager.ChangePlayerSatiety(satiety);
    }
    //Увеличит жажду
    public void ChangeThirst(int thirst){
        playerManager.ChangePlayerThirst(thirst);
    }
    //Увеличит урон
    public void ChangePower(int power){
        playerManager.ChangePlayerPower(power);
    }
    //Добавит экспу
    public void ChangeExp(int exp) {
        // Stored before forwarding, so the amount of the last grant stays readable from addExp.
        addExp = exp;
        playerManager.ChangePlayerExp(exp);
    }

    //Изменит уровень
    public void ChangeLevel(){
        playerManager.ChangePlayerLevel();
    }
    //Изменит броню
    public void ChangeArmor(int armor){
        playerManager.ChangePlayerArmor(armor);
    }
    //Сделает игрока хорошим
    public void SetGoodMode(){
        playerManager.SetGoodMode();
    }
    //Изменит аттаку игрока
    public void ChangeAttack(int attack){
        playerManager.ChangePlayerAttack(attack);
    }
    //Изменит скорость аттаки игрока
    public void ChangeAttackSpeed(float attackSpeed){
        playerManager.ChangePlayerAttackSpeed(attackSpeed);
    }
    //Изменит скорость движения игрока
    public void ChangeMoveSpeed(float moveSpeed){
        playerManager.ChangePlayerMoveSpeed(moveSpeed);
    }
    //Изменит радиус аттаки игрока
    public void ChangeAttackRange(float attackRange){
        playerManager.ChangePlayerAttackRange(attackRange);
    }
    //Замедлит игрока на необходимое время
    public void DebufPlayer(float attackSpeedDecrease, float movementSpeedDecrease, float time){
        playerManager.GiveDebaff(attackSpeedDecrease, movementSpeedDecrease, time);
    }
    //Если предметы взаимодействуют с рюкзаком, меняется размер
    public void ChangeInventory(int size, bool isPositive){
        playerManager.ChangeInventory(size, isPositive);
    }
    //Декремент воды
    public void ChangeWaterDecrement(int decrement) {
        playerManager.ChangeWaterDecrement(decrement);
    }
    //Декремент еды
    public void ChangeFoodDecrement(int decrement) {
        playerManager.ChangeFoodDecrement(decrement);
    }
    //Есть ли у игрока пол и какой
    public bool PlayerGender() {
        return playerManager.currentPlayerStats.playerGender;
    }
    //Умер ли игрок
    public bool IsPlayerDie(){
        if(playerManager != null) {
            // Without a manager the player is reported dead, so callers see no living player until
            // the reference is set.
            return playerManager.currentPlayerStats.isDie;
        }
        return true;
    }
    public void ShowPlayerStats() {
        playerManager.ShowStats();
    }
    public void LearnTechnology(int id) {
        // Technology calls go to playerTechnologies, not to playerManager.
        playerTechnologies.LearnTechnologie(id);
    }
    public void EndBuild(int id) {
        playerTechnologies.EndBuildStudied(id);
    }
    public bool IsBuild(int id) {
        return playerTechnologies.DoYouHaveThisBuilding(id);
    }
    public bool IsLearned(int id) {
       return playerTechnologies.DoYouHaveThisLearning(id);
    }
    public TechnologyState TechnologyState(int id) {
        return playerTechnologies.StateTechnology(id);
    }
    public void ChangeTechCoin(int change) {
        // Always forwards false as the second argument of ChangeTechCoin.
        playerManager.ChangeTechCoin(change, false);
    }
    public void ChangeKeyCoin(int change) {
        playerManager.ChangeKeyCoin(change);
    }
    public string PrevIsland() {
        // Island names are read and written directly on currentPlayerStats, with no call into the
        // manager.
        return playerManager.currentPlayerStats.fromIsland;
    }
    public void SetPrevIsland(string name) {
        playerManager.currentPlayerStats.fromIsland = name;
    }
    public string TargetIsland() {
        return playerManager.currentPlayerStats.toIsland;
    }
    public void SetTargetIsland(string name) {
        playerManager.currentPlayerStats.toIsland = name;
    }
    public void StartTravel(float time){
        // Travel is started through travelController, while InTravel below reads the inWalking
        // flag from the stats.
        travelController.StartTravel(time);
    }
    public bool InTravel() {
        return playerManager.currentPlayerStats.inWalking;
    }
    public bool CanCollectTechCoin()
    {
        // Delegates to the manager's techCoinManager rather than the manager itself.
        return playerManager.techCoinManager.CanCollect();
    }
}

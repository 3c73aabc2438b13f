/// <summary>
/// Every sound the game plays. Each one used must have an entry with at least one clip in
/// SoundManager's sound list.
/// </summary>
public enum SoundId
{
    Ball_Destroy,
    Ball_Shoot,
    Ball_Wall,
    Block_Destroy,
    Block_Hit,
    Bonus_Bounce,
    Bonus_Laser,
    Bonus_PlusOne,
    Bonus_Skull,
    Button_Tap,
    Button_Tap_Play,
    Buy,
    Chat,
    Coins,
    CreateEnemyRow,
    CreateNewRow,
    Danger_Sound,
    Level_Up,
    Level_Up_Reward,
    Lost,
    Pop_Up_In,
    Pop_Up_Out,
    Rematch_Appear,
    Roulette_Loop,
    Roulette_Match_Found,
    Select_Shop,
    Time_Ran_Out,
    Time_Running_Out,
    Turn_Local,
    Turn_Opponent,
    Win
}

/*
 * Coin variant of the floating "+1" effect, with no behaviour of its own.
 */
using Assets.Scripts.Effects;

public class CoinPlus1 : Plus1Base
{
}

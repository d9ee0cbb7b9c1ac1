/*
 * Empty class; WinBattleRhythm uses it only as the parameter type of its private delegate.
 */
using PBMessage;

public class BattleRhythmResult
{

}

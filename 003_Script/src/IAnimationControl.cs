
/// <summary>
/// Lists the callbacks an implementer must supply for character events, such as landings with a
/// fallen grid count, slides, spring jumps, attacks, damage and speed changes.
/// </summary>
public interface IAnimationControl
{
    void Blocking();
    void Landing(int fellGrid);
    void Falling();
    void Jumping();
    void TakeDamage();
    void StartSlide();
    void EndSlide();

    void OnSetAsFlyState();
    void OnSetAsHumanState();

    void BigSpringJump();
    void SmallSpringJump();
    void SuperSpringJump();

    void OnAttackAir();
    void OnAttackGround();
    void OnAttackSliding();

	void OnSpeedChange(SpeedLevel obj);

    void OnAttackFinish();
}

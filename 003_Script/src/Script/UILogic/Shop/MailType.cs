/*
 * Two mail kinds; RewardMail is zero and the default, then TextMail.
 */
namespace Script.UILogic.Shop
{
    public enum MailType
    {
        RewardMail, //奖励邮件
        TextMail, //文字邮件
    }
}

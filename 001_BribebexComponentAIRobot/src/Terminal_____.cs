namespace Bribebex.Component.AIRobot
{
}

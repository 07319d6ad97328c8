namespace ChartboostSDK {
}

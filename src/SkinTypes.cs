/// <summary>Shark skins, by the names the skin terms use; DeviceJaws looks like the player's phone.</summary>
public enum SharkSkinType { Jaws, DeviceJaws, Basking, BattleScarred, Bull, Goblin, Hammerhead, MechaJaws, Thresher, Tiger, Whale }

public enum BoatSkinType { RedFishingBoat }

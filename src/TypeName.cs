// アバター画面の種類名 (アイテムの種類と同じ)
global using TypeName = ItemType;

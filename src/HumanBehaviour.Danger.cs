using UnityEngine;

// Главный класс описывающий поведение и действие человека, осознание мира.
// Тут мозгодля солдата, набор реакций на события
public partial class HumanBehaviour : CharacterBehaviour {
    // Предыдущая цель опасности - используется чтобы солдат не реагировал на одно и то же
    // источник опасности несколько раз
	
    // Вызывается когда солдат видит объект опасности
    public override void OnDanger(GameObject dangerGo) {
        // Если объекта больше нет, уже начинаем тревогу, или нас уже щелкнули, забиваем
        if (dangerGo == null || State == BehaviourState.StartAlert || State == BehaviourState.Attacked) {
            return;
        }

        // Если этот объект не может нас встревожить, забиваем
        if (!CanBeAlerted(dangerGo)) {
            return;
        }

        // Объекты, отмеченные как NoDanger, игнорируем
        if (dangerGo.HasAllTags(Tag.NoDanger)) {
            return;
        }

        // Объект
        Transform danger = dangerGo.transform;

        // Если мы схвачены - то забиваем
        if (IsGrabbed) {
            return;
        }

        // Нужно ли после обработки состояния пытаться убежать
        var shouldFlee = false;

        switch (State) {
            // Если мы стоим - подымаем тревогу
            case BehaviourState.Idle:
                // Подымаем тревогу
                Character.OnAlert(dangerGo, danger.position, AlertRelayRadius);
                break;
            case BehaviourState.StartAlert:
            case BehaviourState.Attacked:
                // Игнорируем угрозу, если уже being alerted или атакован
                break;
            case BehaviourState.Alerted:
                // Если уже встревожены - пробуем убежать от угрозы
                shouldFlee = true;
                break;
            // Если мы убегаем, то пугаемся новой угрозы, когда оружие пусто
            case BehaviourState.Fleeing:
                // Reacts only to a different threat than the last one, and only while the weapon
                // is empty; the first threat after previousDanger is null never scares.
                var isEnemy =
                    (Weapon.State == WeaponState.Empty && previousDanger != null && previousDanger != danger);

                if (isEnemy) {
                    SetScared();
                }

                break;
            case BehaviourState.Charging:
            case BehaviourState.Attacking:
                // Если это прежняя угроза или у нас уже другая цель - обрабатываем цель
                // и продолжаем атаковать
                if (previousDanger == danger || (Attacker.HasTarget() && danger != Attacker.Target)) {
                    HandleTarget(danger);
                    break;
                }

                // Убегаем только от угрозы, которая впереди
                shouldFlee = Attacker.IsInFront(danger);

                break;
            case BehaviourState.Scared:
                SetScared();

                break;
        }

        // Only the Alerted, Charging and Attacking branches can set shouldFlee; Flee is skipped
        // while the weapon is firing or the attacker is in a locked attack phase.
        if (shouldFlee && CanReactToDanger()) {
            Flee(danger.position, false);
        }
        
        // Updated on every call that passes the early guards, even when the switch did nothing, so
        // the next call compares against the object just seen.
        previousDanger = danger;
    }

    public override void OnWakeUp(GameObject waker) {
        
    }

    // Возвращает можно ли реагировать на опасность - будут игнорироваться
    // сигналы тревоги или цели
    private bool CanReactToDanger() {
        // Если сорвались очереди с автомата, не позволяем реагировать - ломает задумку
        // расколбасить сразу всю очередь
        return Attacker.DamageType != DamageType.Melee
            ? (CanMove() && Weapon.State != WeaponState.Firing && Attacker.State != AttackerState.StartAiming)
            : (CanMove() && Weapon.State != WeaponState.Firing &&
               Attacker.State != AttackerState.FinishAttack &&
               Weapon.State != WeaponState.Reloading);
    }
}

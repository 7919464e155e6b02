using UnityEngine;

/** 우주 구조체 */
public class SpaceInfo
{
	/** 공간 그룹 아이디 */
	public int id;

	/** 기동 방해선 생성 최소값 */
	public int barrier_min;

	/** 기동 방해선 생성 최대값 */
	public int barrier_max;

	/** 라이프 아이템 생성 최소값 */
	public int fuel_count_min;

	/** 라이프 아이템 생성 최대값 */
	public int fuel_count_max;
	
	/** 라이프 획득 최소값 */
	public int fuel_amount_min;

	/** 라이프 획득 최대값 */
	public int fuel_amount_max;

	/** 웨이브 간 거리 최소값 */
	public int distance_min;

	/** 웨이브 간 거리 최대값 */
	public int distance_max;

	/** 한 웨이브에서 벽이 차지하는 행 최소값 */
	public int wall_count_min;

	/** 한 웨이브에서 벽이 차지하는 행 최대값 */
	public int wall_count_max;

	/** 벽의 라이프 최소값 */
	public int wall_health_min;

	/** 벽의 라이프 최대값 */
	public int wall_health_max;

	public override string ToString ()
	{
		string str = string.Empty;
		str += "공간정보 id : " + this.id;
		str += "방해선 최소최대 : " + this.barrier_min +", " + this.barrier_max;
		str += "라이프갯수 최소최대 : " +	this.fuel_count_min +", " +	this.fuel_count_max;
		str += "라이프밸류 최소최대 : " +	this.fuel_amount_min +", " + this.fuel_amount_max;
		str += "웨이브길이 최소최대 : " +	this.distance_min +", " + this.distance_max;
		str += "단일벽갯수 최소최대 : " +	this.wall_count_min +", " +	this.wall_count_max;
		str += "벽라이프 최소최대 : " +	this.wall_health_min +", " +	this.wall_health_max;
		return str;
	}
}


public class LineData
{
	public MeteorData[] meteors;
	public ItemData[] items;
	public bool[] barriers;

	public bool isWave;

	public WaveGeneratingProcessData waveData;

    public int difficultyUp;

	public LineData ()
	{
		this.meteors = new MeteorData[5];
		for (int i=0; i<this.meteors.Length; i++) {
			this.meteors[i] = new MeteorData();
		}

		this.items = new ItemData[5];
		for (int i=0; i<this.items.Length; i++) {
			this.items[i] = new ItemData ();
		}
		this.barriers = new bool[4];
		for (int i=0; i<this.barriers.Length; i++) {
			this.barriers[i] = false;
		}
	}

	public void Reset()
	{
        this.difficultyUp = 0;
		this.isWave = false;

		for (int i=0; i<this.meteors.Length; i++) {
			this.meteors[i].hp = 0;
			this.meteors[i].type = BLOCK_COLOR.RANGE_1;
		}
		
		for (int i=0; i<this.items.Length; i++) {
			this.items[i].amount = 0;
		}
		
		for (int i=0; i<this.barriers.Length; i++) {
			this.barriers[i] = false;
		}
	}

	public override string ToString ()
	{
		string ret = string.Empty;
		for (int i=0; i<5; i++) {
			ret += this.meteors[i].hp.ToString("D3") + "m";
			ret += this.items[i].amount.ToString("D2") + "i";
			if (i != 4)
				ret += this.barriers[i]?'|':' ';
		}
		return ret;
	}
}

public class MeteorData
{
	public int hp;
	public BLOCK_COLOR type;

}

public class ItemData
{
    public int amount;
	public ITEM_TYPE type;
}

public class AttackInfo
{
#region 공격력 향상
	public float hit_timer; //추가적으로 히트 타이머의 차감 수치를 계산하기 위함.
	public float damage_amp_timer;
#endregion
}


/** 로켓 구조체 */
public class BoosterInfo
{
	public float duration;
	public float speed;

	public int gen_line_min;
	public int gen_line_max;
	public int regen_rate;
}


/** 미사일 구조체 */
public class MissileInfo
{
	public float speed;
	public float duration;
	public float x_sacle;
	public float y_scale;

	public int gen_line_min;
	public int gen_line_max;
	public int regen_rate;
}


/** 드링 캐릭터 */
public class DrillCharacterInfo
{
	public enum CHARACTER_ABILITY
	{
		NOTHING = 0, // 0
		BOOSTER = 1, // 1
		MISSILE = 2, // 2
	}

	/** 캐릭터그룹번호 */
	public int id;

	/** 데미지 */
	public int damage;

	/** 시작체력 라이프 */
	public int start_life;

	/** 캐릭터 특수능력 */
	public CHARACTER_ABILITY ability;

	/** 치명타율 */  
	public int critical_rate;

	/** 캐릭터 가격 */
	public int price;
	
	public override string ToString()
	{
		string str = string.Empty;
		str += "캐릭터정보id : " + this.id;
		str += " 데미지: " + this.damage;
		str += " 시작체력: " + this.start_life;
		str += " 특수능력: " + this.ability;
		str += " 치명타율: " + this.critical_rate;
		str += " 가격: " + this.price;
		return str;
	}
}

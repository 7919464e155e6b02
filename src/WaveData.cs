using UnityEngine;


public class WaveGeneratingProcessData
{
	public int[] wallTotal;

	public WaveGeneratingProcessData()
	{
		this.wallTotal = new int[5];
	}

}

/** 웨이브 정보 구조체 */
public class WaveInfo
{
	/** 웨이브 그룹 아이디 */
	public int id;

	/** 사용할 패턴 번호 */
	public int pattern_no;

	/** 각 열의 최대값 */
	public int[] walls;

	/** 각 열의 오차범위 */
	public int[] offsets;

	/** 기동 방해선 생성 최소값 */
	public int barrier_min;

	/** 기동 방해선 생성 최대값 */
	public int barrier_max;

	/** 돌 생성 최소값 */
	public int rocks_min;

	/** 돌 생성 최대값 */
	public int rocks_max;

	public WaveInfo ()
	{
		this.walls = new int[5];
		this.offsets = new int[5];
	}
	
	public override string ToString ()
    {
		string str = string.Empty;
		str += "웨이브정보 id : " + this.id;
		str += ",패턴 No. " + this.pattern_no;
		for (int i=0; i<this.walls.Length; i++)
        {
			str += ", 벽" + i + " : " + this.walls[i];
			str += ", 오차" + i + " : " + this.offsets[i];
		}
		return str;
	}
}


/** 웨이브 쉬움, 보통, 어려움 정보 구조체*/
public class WaveDifficultyInfo
{
	/** 쉬움 시험 패턴 번호 */
	public int easy;

	/** 보통 시험 패턴 번호 */
	public int normal;

	/** 어려움 시험 패턴 번호 */
	public int hard;
}


/** 기타 데이터 구조체 */
public class ETCInfo
{
	/** 웨이브 게임에서 행성 체력이 별돌로 바뀌는 시점 */
	public int waveStarWall;

	/** 우주 공간 개방시 게임에서 행성 체력이 별돌로 바뀌는 시점 */
	public int spaceStarWall;

	/** 지옥 행성 - 행성 체력이 최소 n이상 */
	public int starChangerLineMin;

	/** 지옥 행성 - 행성 체력이 최대 n이상 */
	public int starChangerLineMax;

	/** 지옥 행성 - n줄 마다 확률적으로 스패이서가 나옴 */
	public int starChangerDropRate;
}
